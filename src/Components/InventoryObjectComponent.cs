using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Base of the catalog items that the global inventory counts (gatherables, equipment).
    /// </summary>
    public class InventoryObjectComponent : TuningDefinitionComponent
    {
        /// <summary>
        /// The inventory category this item is counted under.
        /// </summary>
        public InventoryItemType ItemType;

        /// <summary>
        /// Shown for this item in the shop and storage dialogs.
        /// </summary>
        public Sprite Icon;
    }
}
