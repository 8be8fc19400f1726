using System.Linq;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Represents an object that a professional grants gatherable items from.
    /// Basically, just a LootComponent that also references the activity type to gather these items.
    /// </summary>
    [DisallowMultipleComponent]
    public class GatherableSourceComponent : LootComponent, ICatalogDefinitionComponent
    {

        /// <summary>
        /// Activity a professional must perform to gather from this source.
        /// </summary>
        public ProfessionActivity ProfessionActivity;

        public float LootDropRadius = 3;

        /// <summary>
        /// When true, loot is rolled on every loop of the gather animation.
        /// </summary>
        public bool RollLootPerAnimationLoop;

        /// <summary>
        /// Editor-only check: logs each loot entry that has no dropped object. It assumes every
        /// loot set's LootEntries list is non-null.
        /// </summary>
        void OnValidate()
        {
            // Sanity check for empty loot entries
            if (LootTable.LootSets != null)
            {
                for (int i = 0; i < LootTable.LootSets.Count; i++)
                {
                    foreach (var lootEntry in LootTable.LootSets[i].LootEntries)
                    {
                        if (lootEntry.DroppedObject == null)
                        {
                            Debug.LogError("Null loot entry in loot table for " + name, gameObject);
                        }
                    }
                }
            }
        }
    }
}
