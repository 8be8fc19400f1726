/*
 * Shows a read-only dialog listing every inventory item with its count, gathered one
 * InventoryItemType category at a time. The controller ignores selection, and every option button
 * returns true. RunImmediate does not use the actor or the target. Test rejects only targets that
 * are unfinished buildings.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using System;
    using UnityEngine;
    using Assets.Scripts.Components;
    using Assets.Scripts.Service;
    using Assets.Scripts.UI.Widgets.Dialog;
    using Assets.Scripts.Components.Catalog;

    public class ShowStorageContents : ImmediateInteractionDefinition
    {
        private class ViewAllInventoryItems : SelectItemDialog.IController
        {
            public string GetTitle()
            {
                return "Inventory Contents";
            }

            public string GetCountColumnTitle()
            {
                return "Count";
            }

            public string GetItemColumnTitle()
            {
                return "Item";
            }

            /// <summary>
            /// Choosing a row does nothing, so the dialog can only be browsed.
            /// </summary>
            public void OnItemChosen(SelectItemDialog dialog, object tag)
            {
            }

            public bool OnOptionButtonClicked(SelectItemDialog dialog, SelectItemDialog.Option option)
            {
                return true;
            }

            public void PopulateDialog(SelectItemDialog dialog)
            {
                // Enum.GetValues returns the values sorted by their underlying value, so
                // categories appear in that order.
                foreach (InventoryItemType category in Enum.GetValues(typeof(InventoryItemType)))
                {
                    // Each entry pairs a catalog item (Key) with how many of it the inventory
                    // holds (Value).
                    var entries = Services.InventoryManager.GetCanonicalsInInventory(category);

                    foreach (var entry in entries)
                    {
                        CatalogData catalogData = entry.Key;

                        // The icon comes from the catalog item's InventoryObjectComponent, so each
                        // listed item is expected to have that component.
                        InventoryObjectComponent inventoryObjectComponent =
                            catalogData.GetComponent<InventoryObjectComponent>();

                        // The inventory count fills the count column, the catalog data is the tag,
                        // and every row is enabled.
                        dialog.AddItem(inventoryObjectComponent.Icon,
                            catalogData.LocalizedName,
                            catalogData.LocalizedDescription,
                            entry.Value,
                            catalogData,
                            true
                        );
                    }
                }
            }
        }

        public override void RunImmediate(GameObject actor, GameObject target)
        {
            var viewContents = new ViewAllInventoryItems();
            Services.UI.ShowDialog(viewContents);
        }

        public override bool Test(GameObject actor, GameObject target)
        {
            var buildingComp = target.GetComponent<BuildingComponent>();
            if (buildingComp != null && !buildingComp.IsBuildingComplete())
            {
                return false;
            }

            return true;
        }
    }
}
