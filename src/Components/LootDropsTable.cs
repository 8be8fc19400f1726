using System.Collections.Generic;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.HelperClasses;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// A loot table: each set drops at most one of its entries, chosen by weight.
    /// </summary>
    [System.Serializable]
    public class LootDropsTable
    {
        [System.Serializable]
        public class LootEntry
        {
            public CatalogData DroppedObject;
            public float Weight = 1f;
            public int Count = 1;
        }

        [System.Serializable]
        public class LootSet
        {
            public List<LootEntry> LootEntries = new List<LootEntry>();
        }

        public List<LootSet> LootSets = new List<LootSet>();

        /// <summary>
        /// Rolls every set once and returns the dropped objects with their summed counts.
        /// </summary>
        public Dictionary<CatalogData, int> Roll()
        {
            var drops = new Dictionary<CatalogData, int>();
            foreach (var lootSet in LootSets)
            {
                var selector = new WeightedRandomSelector();
                foreach (var lootEntry in lootSet.LootEntries)
                {
                    selector.AddWeightedOption(lootEntry, lootEntry.Weight);
                }

                // The selector can return null (no entries, or a roll at the very top of the range).
                var chosen = selector.ChooseWeightedRandom() as LootEntry;
                if (chosen != null)
                {
                    int count;
                    drops.TryGetValue(chosen.DroppedObject, out count);
                    drops[chosen.DroppedObject] = count + chosen.Count;
                }
            }
            return drops;
        }
    }
}
