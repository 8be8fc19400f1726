using System;
using UnityEngine;

namespace Assets.Scripts.HelperClasses
{
    /// <summary>
    /// An attribute (for an enum field of a script deriving from MonoBehavior)
    /// that will display a checklist of mask options, instead of the default enum options
    /// </summary>
    public class FlagsChecklistAttribute : PropertyAttribute
    {
        /// <summary>
        /// The type for the enumerated type
        /// </summary>
        public readonly Type EnumType;

        /// <summary>
        /// Constructor (takes the enumerated flag type as a parameter
        /// so that we can provide the displayed options)
        /// </summary>
        /// <param name="enumType">
        /// The type for the enumerated type
        /// </param>
        public FlagsChecklistAttribute( Type enumType )
        {
            EnumType = enumType;
        }

        /// <summary>
        /// Gets the list of names for the enumerated type
        /// </summary>
        /// <returns>
        /// An array of enumerated type names
        /// </returns>
        public string[] GetNameList()
        {
            // Names come in the same order as GetValueList, so matching indexes pair a name with
            // its value.
            return Enum.GetNames( EnumType );
        }

        /// <summary>
        /// Gets the list of values for the enumerated type
        /// </summary>
        /// <returns>
        /// An array of enumerated type values
        /// </returns>
        public int[] GetValueList()
        {
            Array vals = Enum.GetValues( EnumType );
            int[] vals32 = new int[vals.Length];
            for(int i = 0; i < vals.Length; ++i )
            {
                object val = vals.GetValue( i );
                // Unboxing to int requires the enum's underlying type to be int; other underlying
                // types throw here.
                vals32[i] = (int)val;
            }

            return vals32;
        }
    }
}
