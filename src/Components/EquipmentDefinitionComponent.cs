/*
 * Describes an equippable catalog item: the slot it takes, the stat bonuses added to its wearer,
 * and shader float overrides that EquipmentHolderComponent writes onto the wearer's body
 * materials.
 */
using System;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CatalogData))]
    public class EquipmentDefinitionComponent : InventoryObjectComponent
    {
        /// <summary>
        /// Each pair's BaseValue becomes an ADD modifier on the wearer's matching stat.
        /// </summary>
        public StatisticComponent.StatValuePair[] AppliedStats;

        /// <summary>
        /// The slot for this equipment to occupy.. 
        /// </summary>
        public EquipmentSlot Slot;

        public ShaderChange[] ShaderChanges;
        [Serializable]
        public class ShaderChange
        {
            public string FieldName;
            public float FieldValue;
        }
    }
}
