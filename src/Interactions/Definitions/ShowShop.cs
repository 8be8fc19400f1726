/*
 * Opens a shop dialog on a target that is not an unfinished building. It offers fixed trades:
 * From's count of one catalog item is taken from the inventory, and To's count of another is
 * spawned as loot near the target. RunImmediate chooses the spawn point from the target's
 * SpawnSlot, or the target's centre if the target has no SlotComponent, and passes a
 * ShowShopContents controller to the UI service. The controller remembers the last trade chosen.
 * Accept carries that trade out and rebuilds the list while keeping the dialog open; any other
 * option returns true.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using System;
    using UnityEngine;
    using Assets.Scripts.Components;
    using Assets.Scripts.Components.Catalog;
    using Assets.Scripts.Components.Interactions;
    using Assets.Scripts.Service;
    using Assets.Scripts.UI.Widgets.Dialog;
    using System.Collections.Generic;

    public class ShowShop : ImmediateInteractionDefinition
    {
        /// <summary>
        /// Slot whose world position is used as the loot spawn point when the target has a
        /// SlotComponent.
        /// </summary>
        public Assets.Scripts.Components.SlotComponent.SlotName SpawnSlot;

        /// <summary>
        /// Radius passed to LootComponent.SpawnLoot around the spawn point.
        /// </summary>
        public float SpawnRadius = 1f;

        [Serializable]
        public class Trade
        {
            public CatalogDataIntPair From;
            public CatalogDataIntPair To;
            public string LocalizedName;
            public string LocalizedDescription;
            public Sprite Icon;
            public int Count;
            public float Weight;
        }

        public Trade[] AllTrades;

        private class ShowShopContents : SelectItemDialog.IController
        {
            private List<Trade> mTrades;
            private Trade mSelectedTrade;
            private Vector3 mItemSpawnLocation;
            private float mSpawnRadius;

            public ShowShopContents(Trade[] trades, Vector3 itemSpawnLocation, float spawnRadius)
            {
                // The List constructor copies the array's elements, so the controller holds its
                // own list of trades.
                mTrades = new List<Trade>(trades);
                mItemSpawnLocation = itemSpawnLocation;
                mSpawnRadius = spawnRadius;
            }

            public string GetCountColumnTitle()
            {
                // No count column title is given; trades are added with a count of 0.
                return null;
            }

            public string GetItemColumnTitle()
            {
                return "Trades";
            }

            public string GetTitle()
            {
                return "Shop";
            }

            public void OnItemChosen(SelectItemDialog dialog, object tag)
            {
                // The tag is the Trade passed to AddItem in PopulateDialog, so this cast matches
                // what the dialog was given.
                mSelectedTrade = (Trade)tag;
            }

            public bool OnOptionButtonClicked(SelectItemDialog dialog, SelectItemDialog.Option option)
            {
                if (option == SelectItemDialog.Option.ACCEPT)
                {
                    if (mSelectedTrade != null)
                    {
                        // Loot is spawned only if the inventory removal succeeds. Example: a trade
                        // that costs 5 wood, made with only 4 in stock, spawns nothing and leaves
                        // the list as it is.
                        if (Services.InventoryManager.RemoveCanonical(mSelectedTrade.From.Catalog, mSelectedTrade.From.Value))
                        {
                            var loot = new Dictionary<CatalogData, int>();
                            loot[mSelectedTrade.To.Catalog] = mSelectedTrade.To.Value;
                            LootComponent.SpawnLoot(loot, mItemSpawnLocation, mSpawnRadius);
                            // The items are cleared and added again, so each trade's enabled flag
                            // shows the inventory counts after the payment.
                            dialog.ClearItems();
                            PopulateDialog(dialog);
                        }
                       
                    }

                    // Keeps dialog open for further interactions
                    return false;
                }

                return true;
            }

            private bool IsTradePossible(Trade trade)
            {
                var canonical = trade.From.Catalog;
                var count = Services.InventoryManager.GetCount(canonical);
                // Example: a trade costing 5 of an item is possible with 5 or more in stock, and
                // not with 4.
                return count >= trade.From.Value;
            }

            public void PopulateDialog(SelectItemDialog dialog)
            {
                foreach (var trade in mTrades)
                {
                    // The last argument enables a row only when the trade is affordable right now,
                    // and the Trade itself is the row's tag.
                    dialog.AddItem(trade.Icon, trade.LocalizedName, trade.LocalizedDescription, 0, trade, IsTradePossible(trade));
                }
            }
        }

        public override void RunImmediate(GameObject actor, GameObject target)
        {
            var slotComp = target.GetComponent<Components.SlotComponent>();

            // If the target doesn't have the specified slot on it,
            // just spawn items at the center of the target.
            var spawnLocation = target.transform.position;
            if (slotComp != null)
            {
                spawnLocation = slotComp.GetSlotWorldPosition(SpawnSlot);
            }

            var items = new ShowShopContents(AllTrades, spawnLocation, SpawnRadius);
            Services.UI.ShowDialog(items);
        }

        public override bool Test(GameObject actor, GameObject target)
        {
            // Only a target that is an unfinished building is rejected; targets with no
            // BuildingComponent pass.
            var buildingComp = target.GetComponent<BuildingComponent>();
            if (buildingComp != null && !buildingComp.IsBuildingComplete())
            {
                return false;
            }

            return true;
        }
    }
}
