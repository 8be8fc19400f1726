using Assets.Scripts.Components.Catalog;
using UnityEngine;

namespace Assets.Scripts.Components.Professions
{
    /// <summary>
    /// Picking this item up is meant to move the picker into Profession.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent( typeof( CatalogData ) )]
    public class ProfessionTokenItemComponent : GatherableItemComponent
    {
        /// <summary>
        /// The profession to join when this item is picked up
        /// </summary>
        public ProfessionDefinition Profession;
    }
}
