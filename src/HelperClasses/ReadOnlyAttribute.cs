using UnityEngine;

namespace Assets.Scripts.HelperClasses
{
    /// <summary>
    /// An attribute (for a serialized field of a script deriving from MonoBehavior)
    /// that will warn the editor to prevent the user from editing the field.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
