/*
 * Keeps a character's equipped items by slot and applies their effects while they are worn.
 * EquipItem frees the target slot and every overlapping slot through Unequip, creates a fresh item
 * instance from the catalog and records it. It then applies visuals (parenting, materials, hand
 * placement) and stat modifiers. The modifiers are kept under the item instance's object id so
 * that Unequip removes exactly those. Only mEquippedItems is persisted, and OnRestore rebuilds
 * visuals and modifiers from it. Unequip always destroys the item instance; a non-temporary item
 * on a player-faction character is first added to the inventory.
 */
using System.Collections.Generic;
using Assets.Scripts.Service;
using System;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Stats;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// This class is responsible for storing a character's equipped items and temporarily
    /// applying effects to the character while an item is equipped.
    /// </summary>
    [DisallowMultipleComponent]
    public class EquipmentHolderComponent : MonoBehaviour, IPersistable
    {
        public SkinnedMeshRenderer HelmRenderer;
        public SkinnedMeshRenderer OutfitRenderer;
        public Transform MainHandSlot;
        public Transform OffHandSlot;

        /// <summary>
        /// Only the slot-to-item map is saved; the stat modifiers in mStatModifications are rebuilt
        /// by OnRestore.
        /// </summary>
        [PersistedField]
        private Dictionary<EquipmentSlot, GameObjectRef> mEquippedItems = new Dictionary<EquipmentSlot, GameObjectRef>();
        /// <summary>
        /// Keyed by Utils.GetObjectId of the equipped instance; the value is the list of modifiers
        /// that item added to this character.
        /// </summary>
        private Dictionary<long, List<StatModifier>> mStatModifications = new Dictionary<long, List<StatModifier>>();

        private void OnRestore()
        {
            // Re-apply effects to the character
            foreach (var item in mEquippedItems.Values)
            {
                // Each saved reference must resolve to a live instance, because the definition
                // lookup and both apply steps use it directly.
                var instance = item.Get();
                var def = Services.Catalog.GetCatalogComponent<EquipmentDefinitionComponent>(instance);
                ApplyEquipVisuals(def, instance);
                ApplyEquipStats(def, instance);
            }
        }

        /// <summary>
        /// Equips the item to the slot corresponding with the argument item definition.  Will replace any item already in the slot.
        /// </summary>
        /// <param name="itemDef">Item to equip.</param>
        public bool EquipItem(EquipmentDefinitionComponent itemDef)
        {
            EquipmentSlot slot = itemDef.Slot;

            GameObjectRef previousItem;
            var catalogData = itemDef.GetComponent<CatalogData>();

            // Equipping the same catalog entry that already fills the slot returns false and
            // changes nothing.
            if (mEquippedItems.TryGetValue(slot, out previousItem))
            {
                if (catalogData == Services.Catalog.GetCatalog(previousItem.Get()))
                    return false;

                // If there's already an item in the slot and we are equipping something else, unequip that item first
                Unequip(slot);
            }

            // Items in overlapping slots go too: a two-handed item and either hand, a full body
            // item and the head or body.
            foreach (EquipmentSlot equippedSlot in new List<EquipmentSlot>(mEquippedItems.Keys))
            {
                // The key list is copied above because Unequip removes dictionary entries while
                // this loop runs. The bitwise AND is non-zero when the two slot values share a
                // flag bit, for example a two-handed item and a main-hand item.
                if ((equippedSlot & slot) != 0)
                {
                    Unequip(equippedSlot);
                }
            }

            // Create a new instance of the equippable item and equip it
            var instance = catalogData.CreateNewObject(initiallyActive: true);
            // Add would throw on an existing key. The overlap loop has already removed this slot's
            // entry, since a non-zero slot always overlaps itself.
            mEquippedItems.Add(itemDef.Slot, new GameObjectRef(instance));
            ApplyEquipVisuals(itemDef, instance);
            ApplyEquipStats(itemDef, instance);
            return true;
        }

        /// <summary>
        /// Finds the item covering a slot. A query for either hand falls back to a two-handed item,
        /// so a two-handed weapon answers for MAIN_HAND and OFF_HAND alike. Other slots use a plain
        /// lookup. Returns null when nothing covers the slot.
        /// </summary>
        private GameObjectRef GetEquippedInSlot(EquipmentSlot slot)
        {
            GameObjectRef objectRef = null;
            switch (slot)
            {
                case EquipmentSlot.MAIN_HAND:
                    if (mEquippedItems.ContainsKey(EquipmentSlot.MAIN_HAND))
                        return mEquippedItems[EquipmentSlot.MAIN_HAND];
                    if (mEquippedItems.ContainsKey(EquipmentSlot.TWO_HANDED))
                        return mEquippedItems[EquipmentSlot.TWO_HANDED];

                    break;
                case EquipmentSlot.OFF_HAND:
                    if (mEquippedItems.ContainsKey(EquipmentSlot.OFF_HAND))
                        return mEquippedItems[EquipmentSlot.OFF_HAND];
                    if (mEquippedItems.ContainsKey(EquipmentSlot.TWO_HANDED))
                        return mEquippedItems[EquipmentSlot.TWO_HANDED];

                    break;
            }

            mEquippedItems.TryGetValue(slot, out objectRef);
            return objectRef;
        }

        public void Unequip(EquipmentSlot slot)
        {
            // Because lookup goes through GetEquippedInSlot, unequipping a hand removes a
            // two-handed item. The removal at the next steps therefore uses the item's own Slot
            // key, not the argument.
            var equippedItem = GetEquippedInSlot(slot);
            if (equippedItem != null)
            {
                var equippedItemInstance = equippedItem.Get();
                var equippedItemDef = Services.Catalog.GetCatalogComponent<EquipmentDefinitionComponent>(equippedItemInstance);
                // The object id has to be read before the instance is destroyed, because
                // RemoveEquipEffects finds the modifiers by that id.
                var objectId = Utils.GetObjectId(equippedItemInstance);
                RemoveEquipEffects(objectId);
                mEquippedItems.Remove(equippedItemDef.Slot);

                // Temporary items, and items worn by characters outside the player faction, are
                // destroyed without going to the inventory.
                if (equippedItemDef.ItemType == InventoryItemType.TEMPORARY || Services.Factions.GetFaction(gameObject) != Services.Factions.PlayerFactionType)
                {
                    Utils.DestroyObjectSafe(equippedItemInstance);
                }
                else
                {
                    Services.InventoryManager.AddGameObject(equippedItemInstance);
                    // Counted in the inventory, it leaves the wearer.
                    Utils.DestroyObjectSafe(equippedItemInstance);
                }
            }
        }

        private void OnDestroy()
        {
            // During shutdown nothing is unequipped, so the inventory and faction services are not
            // touched. Otherwise every item is unequipped, using a copy of the keys because
            // Unequip changes the dictionary.
            if (!Services.IsShuttingDown)
            {
                var keysCopy = new List<EquipmentSlot>(mEquippedItems.Keys);

                // If a destroying an equipment holder, always destroy all its items (items for player-controlled characters should get put in the inventory before calling this)
                foreach (var key in keysCopy)
                {
                    Unequip(key);
                }
            }
        }

        private void SetEquipmentSlotVisibility(EquipmentSlot slot, bool isVisible)
        {
            GameObjectRef item = GetEquippedInSlot(slot);
            // Hides or shows only the item object; its stat modifiers stay applied.
            if (item != null)
                item.Get().SetActive(isVisible);
        }

        /// <summary>
        /// Sets the main (and off?) hand equipment visibility - used by professions to temporarily hide items so the profession models can take the slots.
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetMainHandVisibility(bool isVisible)
        {
            SetEquipmentSlotVisibility(EquipmentSlot.MAIN_HAND, isVisible);
            SetEquipmentSlotVisibility(EquipmentSlot.OFF_HAND, isVisible);
        }

        /// <summary>
        /// Body and head slots do not show the item mesh. Instead the item's material is copied
        /// onto the character's own renderer. Reading bodyPart.material gives a per-renderer
        /// material instance, so the SetFloat overrides do not change the shared material asset.
        /// </summary>
        private void ApplyMaterialChangesToPart(SkinnedMeshRenderer bodyPart, SkinnedMeshRenderer reference, EquipmentDefinitionComponent itemDef)
        {
            // The reference is the item instance's SkinnedMeshRenderer, so body and head items
            // must carry one on their root object.
            bodyPart.material = reference.sharedMaterial;
            if (itemDef.ShaderChanges != null && itemDef.ShaderChanges.Length > 0)
            {
                for (int i = 0; i < itemDef.ShaderChanges.Length; i++)
                {
                    bodyPart.material.SetFloat(itemDef.ShaderChanges[i].FieldName, itemDef.ShaderChanges[i].FieldValue);
                }
            }
        }

        public void ApplyEquipVisuals(EquipmentDefinitionComponent itemDef, GameObject instance)
        {
            // Every item is first parented to the character. Hand slots re-parent it below.
            instance.transform.parent = transform;

            // The catalog's canonical instance supplies the local position and rotation that hand
            // items take inside their hand transform.
            var canonicalTransform = itemDef.GetComponent<CatalogData>().CanonicalInstance.transform;
            var itemComp = instance.GetComponent<SkinnedMeshRenderer>();

            bool hasChanged = false;

            switch (itemDef.Slot)
            {
                case EquipmentSlot.BODY:
                    // A body-only change does not set hasChanged, so it leaves the thumbnail
                    // unrefreshed; head and full-body changes refresh it.
                    ApplyMaterialChangesToPart(OutfitRenderer, itemComp, itemDef);
                    break;
                case EquipmentSlot.HEAD:
                    if (HelmRenderer != null)
                    {
                        ApplyMaterialChangesToPart(HelmRenderer, itemComp, itemDef);
                        hasChanged = true;
                    }
                    break;
                case EquipmentSlot.FULL_BODY:
                    ApplyMaterialChangesToPart(OutfitRenderer, itemComp, itemDef);
                    if (HelmRenderer != null)
                        ApplyMaterialChangesToPart(HelmRenderer, itemComp, itemDef);
                    hasChanged = true;
                    break;
                case EquipmentSlot.MAIN_HAND:
                case EquipmentSlot.TWO_HANDED:
                    instance.transform.parent = MainHandSlot;
                    instance.transform.localPosition = canonicalTransform.localPosition;
                    instance.transform.localRotation = canonicalTransform.localRotation;

                    // Hand items start hidden unless the current profession's tuning says hand
                    // equipment always shows. Either way, both hands are set, including an
                    // off-hand item.
                    bool makeWeaponsVisible = false;
                    var profession = GetComponent<ProfessionComponent>();
                    if (profession != null && profession.CurrentProfession.Tuning.AlwaysDisplayHandEquipment)
                        makeWeaponsVisible = true;

                    SetMainHandVisibility(makeWeaponsVisible);
                    break;
                case EquipmentSlot.OFF_HAND:
                    instance.transform.parent = OffHandSlot;
                    instance.transform.localPosition = canonicalTransform.localPosition;
                    instance.transform.localRotation = canonicalTransform.localRotation;
                    break;
            }

            if (hasChanged)
            {
                var charDesc = GetComponent<CharacterDescriptionComponent>();
                Services.ThumbnailService.RefreshThumbnail(charDesc);
            }
        }

        /// <summary>
        /// Builds one ADD modifier per applied stat the owner actually has. Stats the owner lacks
        /// are logged and skipped. The list is stored under the instance's object id, and a single
        /// ApplyModifiers call then recomputes the stats. Nothing is stored when the character has
        /// no StatisticComponent or the item has no applied stats.
        /// </summary>
        public void ApplyEquipStats(EquipmentDefinitionComponent itemDef, GameObject instance)
        {
            StatisticComponent stats = GetComponent<StatisticComponent>();
            if (stats != null && itemDef.AppliedStats != null && itemDef.AppliedStats.Length > 0)
            {
                List<StatModifier> appliedModifiers = new List<StatModifier>();
                foreach (var statPair in itemDef.AppliedStats)
                {
                    var mod = stats.CreateModifierNoApply(statPair.Type);
                    if (mod != null)
                    {
                        mod.ModType = StatModifier.ModificationType.ADD;
                        mod.ModifierValue = statPair.BaseValue;
                        appliedModifiers.Add(mod);
                    }
                    else
                    {
                        Debug.Log("Could not apply stat " + statPair.Type + " because owner doesn't have that stat");
                    }
                }
                // The indexer replaces any list already stored for this instance id.
                mStatModifications[Utils.GetObjectId(instance)] = appliedModifiers;
                stats.ApplyModifiers();
            }
        }

        private void RemoveEquipEffects(long objectId)
        {
            List<StatModifier> modifications;
            // Items that added no modifiers have no entry, so unequipping them leaves the stats
            // alone.
            if (mStatModifications.TryGetValue(objectId, out modifications))
            {
                foreach (var mod in modifications)
                {
                    mod.RemoveFromOwner();
                }
                // An entry only exists when ApplyEquipStats found a StatisticComponent, so stats
                // is expected to be present here.
                StatisticComponent stats = GetComponent<StatisticComponent>();
                stats.ApplyModifiers();
            }
        }

    }

}
