/*
 * Marks a catalog object as a gatherable inventory item and holds the icon shown for its collect
 * interaction.
 */
using Assets.Scripts.Components.Catalog;
using UnityEngine;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CatalogData))]
    public class GatherableItemComponent : InventoryObjectComponent
    {
        public Sprite CollectInteractionIcon;
    }
}
