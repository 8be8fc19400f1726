/*
 * Serializable test step that hands a catalog entry and a count, one by default, to
 * InventoryManager.AddItem.
 */
using Assets.Scripts.Components.Catalog;
using static Assets.Scripts.Service.Services;
using System;
using UnityEngine;

namespace Assets.Scripts.AutoTest
{
    [Serializable]
    public class TestAddToInventory
    {
        public CatalogData Catalog;
        public int Count = 1;

        public void AddToInventory()
        {
            // With no catalog entry set, nothing is added.
            if (Catalog != null)
            {
                InventoryManager.AddItem(Catalog, Count);
            }
        }
    }
}
