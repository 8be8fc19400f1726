/*
 * Editor context-menu helpers for testing a character: add MotiveValueToAdd to a chosen motive,
 * level up its profession, or preview the profession's starting armor. Each helper does nothing
 * when the component it needs is missing.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Components.Motives;
using UnityEngine;

namespace Assets.Scripts.Components.DebugItems
{
    [DisallowMultipleComponent]
    public class DebugComponent : MonoBehaviour
    {
        public Motive MotiveToChange;
        public float MotiveValueToAdd;

        [ContextMenu("Change Motive")]
        public void ChangeMotive()
        {
            MotiveComponent comp = gameObject.GetComponent<MotiveComponent>();
            if (comp != null)
            {
                comp.ModifyMotive(MotiveToChange, MotiveValueToAdd);
            }
        }

        [ContextMenu("Level Up")]
        public void ProfessionLevelUp()
        {
            ProfessionComponent comp = gameObject.GetComponent<ProfessionComponent>();
            if (comp != null)
            {
                comp.LevelUp();
            }
        }

        [ContextMenu("Apply Profession Outfit")]
        public void ApplyProfessionOutfit()
        {
            ProfessionComponent comp = gameObject.GetComponent<ProfessionComponent>();
            if (comp != null)
            {
                EquipmentHolderComponent holder = gameObject.GetComponent<EquipmentHolderComponent>();
                if (holder != null)
                {
                    // Only ARMOR items are previewed. A temporary instance is created from the
                    // item's catalog entry, its visuals are applied to the holder, and the
                    // instance is destroyed straight away.
                    foreach (EquipmentDefinitionComponent item in comp.InitialProfession.InitialEquipment)
                    {
                        if(item.ItemType == InventoryItemType.ARMOR)
                        {
                            var tempObject = item.GetComponent<Catalog.CatalogData>().CreateNewObject(true);
                            holder.ApplyEquipVisuals(item, tempObject);

                            Utils.DestroyImmediateSafe(tempObject);
                        }
                    }
                }
            }
        }
    }
}
