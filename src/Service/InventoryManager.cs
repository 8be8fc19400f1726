/*
 * Counts the player's items by item type and, within each type, by catalog asset path, and records
 * which building objects exist for each catalog asset path. Additions and removals go through
 * these methods, which keep each type's total equal to the sum of its per-path counts and raise an
 * inventory-changed event. Item and building records are persisted, while registered containers
 * are tracked only by Unity instance ID for the current session. Registering or removing a
 * building also changes town popularity by that building's contribution.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Persistence;
using static Assets.Scripts.Service.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class InventoryManager : MonoBehaviour, IPersistable, IService
    {
        /// <summary>
        /// TotalCount mirrors the sum of CanonicalCounts; an entry whose count drops to zero stays
        /// in the dictionary at zero instead of being removed.
        /// </summary>
        [System.Serializable]
        private class ItemData
        {
            public InventoryItemType ItemType;
            public int TotalCount;
            public Dictionary<string, int> CanonicalCounts = new Dictionary<string, int>();
        }

        /// <summary>
        /// Granted in ServiceStart only for a fresh game and not on restore, because restored item
        /// records already include them; entries with zero or negative amounts are skipped.
        /// </summary>
        public CatalogDataIntPair[] InitialItems;

        [PersistedField]
        private Dictionary<InventoryItemType, ItemData> mItems = new Dictionary<InventoryItemType, ItemData>();

        /// <summary>
        /// Keyed by GetInstanceID, which identifies an object only within one session, so this map
        /// is not persisted.
        /// </summary>
        private Dictionary<int, GameObject> mContainers = new Dictionary<int, GameObject>();

        /// <summary>
        /// Building object IDs grouped by catalog asset path; each list holds a given ID at most
        /// once.
        /// </summary>
        [PersistedField]
        private Dictionary<string, List<long>> mBuildings = new Dictionary<string, List<long>>();

        public void ServiceInit()
        {
        }

        public void ServiceStart()
        {
            if (InitialItems != null && !Services.Persistence.IsRestore)
            {
                foreach (var item in InitialItems)
                {
                    if (item.Value > 0)
                    {
                        AddItem(item.Catalog, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// This is a utility function for adding instances to the inventory.
        /// Makes no guarantee that the instance will be consumed into canonical form.
        /// If you already have the canonical form, you can call the other overload
        /// of AddItem directly.
        /// </summary>
        public void AddGameObject(GameObject inventoryObject)
        {
            CatalogData catalog = Services.Catalog.GetCatalog(inventoryObject);

            if (catalog == null)
            {
                Debug.LogWarning("Unable to convert object " + inventoryObject + " to canonical form for inventory because it has no Catalog data tuned!!");
                return;
            }

            // A stacked gatherable counts as its NumStacks; any other object counts as one.
            int addAmount = 1;
            StackedGatherableComponent stack = inventoryObject.GetComponent<StackedGatherableComponent>();
            if (stack != null)
            {
                addAmount = stack.NumStacks;
            }

            AddItem(catalog, addAmount);
        }

        public void AddItem(CatalogData catalog, int amount)
        {
            // The catalog must carry an InventoryObjectComponent, whose item type selects the
            // record; the record is created on first use.
            InventoryObjectComponent canonical = catalog.GetComponent<InventoryObjectComponent>();

            ItemData item = null;
            if (!mItems.TryGetValue(canonical.ItemType, out item))
            {
                item = new ItemData();
                item.ItemType = canonical.ItemType;
                mItems[canonical.ItemType] = item;
            }

            item.TotalCount += amount;

            int currentCanonicalCount = 0;
            string assetPath = catalog.GetAssetPath();
            if (string.IsNullOrEmpty(assetPath))
            {
                Debug.LogError(catalog.name + " has a null asset path");
            }
            // The per-path count rises by the same amount as the total. Example: adding 3 for a
            // path already at 2 leaves it at 5.
            item.CanonicalCounts.TryGetValue(assetPath, out currentCanonicalCount);
            item.CanonicalCounts[assetPath] = currentCanonicalCount + amount;

            // The event carries only the item type, so listeners have to query the counts again.
            Services.EventsManager.TriggerEvent(GlobalEventType.kGatherableChangedInInventory,
                new InventoryItemCountChangedEvent(canonical.ItemType));
        }

        public bool RemoveItemType(InventoryItemType itemType, int amount)
        {
            ItemData item = null;
            mItems.TryGetValue(itemType, out item);
            if (item == null)
            {
                return false;
            }

            // All or nothing: a request larger than the type's total changes nothing and returns
            // false.
            if (item.TotalCount - amount < 0)
            {
                return false;
            }

            int remainingToRemove = amount;

            // Remove from the various canonical counts as needed
            List<string> allCanonicalKeys = new List<string>(item.CanonicalCounts.Keys);
            // Keys are copied first because the loop writes to the dictionary while walking it.
            // Items are taken greedily in the dictionary's enumeration order. Example: with counts
            // {a: 2, b: 5}, removing 4 takes both from a, which drops to 0 and leaves 2 still to
            // remove; b then covers those and drops to 3.
            foreach (string key in allCanonicalKeys)
            {
                int canonicalCount = item.CanonicalCounts[key];
                if (canonicalCount >= remainingToRemove)
                {
                    item.CanonicalCounts[key] = canonicalCount - remainingToRemove;
                    break;
                }

                remainingToRemove -= canonicalCount;
                item.CanonicalCounts[key] = 0;
            }

            item.TotalCount -= amount;

            Services.EventsManager.TriggerEvent(GlobalEventType.kGatherableChangedInInventory,
                new InventoryItemCountChangedEvent(itemType));

            return true;
        }

        /// <summary>
        /// Total across all canonicals of the type; 0 for a type never added.
        /// </summary>
        public int GetCount(InventoryItemType itemType)
        {
            ItemData item = null;
            if (mItems.TryGetValue(itemType, out item))
            {
                return item.TotalCount;
            }

            return 0;
        }

        /// <summary>
        /// Count of one canonical only, looked up by its asset path within its type; 0 if that type
        /// or path was never added.
        /// </summary>
        public int GetCount(InventoryObjectComponent canonical)
        {
            ItemData item = null;
            if (!mItems.TryGetValue(canonical.ItemType, out item))
            {
                return 0;
            }

            string assetPath = canonical.GetAssetPath();
            int currentCanonicalCount = 0;
            if (item.CanonicalCounts.TryGetValue(assetPath, out currentCanonicalCount))
            {
                return currentCanonicalCount;
            }

            return 0;
        }

        public int GetCount(CatalogData catalogData)
        {
            InventoryObjectComponent inv = catalogData.GetComponent<InventoryObjectComponent>();
            if (inv == null)
            {
                return 0;
            }

            return GetCount(inv);
        }

        /// <summary>
        /// Only paths with a positive count are listed, and each path is turned back into
        /// CatalogData through the catalog service.
        /// </summary>
        public List<KeyValuePair<CatalogData, int>> GetCanonicalsInInventory(InventoryItemType itemType)
        {
            ItemData item = null;

            List<KeyValuePair<CatalogData, int>> returnValue = new List<KeyValuePair<CatalogData, int>>();
            if (mItems.TryGetValue(itemType, out item))
            {
                foreach (KeyValuePair<string, int> canonicalCountPair in item.CanonicalCounts)
                {
                    if (canonicalCountPair.Value > 0)
                    {
                        CatalogData returnCatalog = Services.Catalog.GetCatalogFromPath(canonicalCountPair.Key);
                        returnValue.Add(new KeyValuePair<CatalogData, int>(returnCatalog, canonicalCountPair.Value));
                    }
                }
            }
            return returnValue;
        }

        public bool RemoveOne(InventoryObjectComponent canonical)
        {
            return RemoveOne(canonical.ItemType, canonical.GetComponent<CatalogData>());
        }

        /// <summary>
        /// Removes exactly one of the given canonical; returns false and changes nothing when none
        /// is held.
        /// </summary>
        public bool RemoveOne(InventoryItemType itemType, CatalogData canonical)
        {
            ItemData item = null;
            if (mItems.TryGetValue(itemType, out item))
            {
                int currentCanonicalCount = 0;
                string assetPath = canonical.GetAssetPath();
                if (item.CanonicalCounts.TryGetValue(assetPath, out currentCanonicalCount) && currentCanonicalCount > 0)
                {
                    item.CanonicalCounts[assetPath] = currentCanonicalCount - 1;
                    item.TotalCount--;

                    Services.EventsManager.TriggerEvent(GlobalEventType.kGatherableChangedInInventory,
                        new InventoryItemCountChangedEvent(itemType));

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// All or nothing like RemoveItemType, but limited to one canonical's own count; returns
        /// false when the catalog has no InventoryObjectComponent or too few are held.
        /// </summary>
        public bool RemoveCanonical(CatalogData catalog, int numToRemove)
        {
            InventoryObjectComponent canonical = catalog.GetComponent<InventoryObjectComponent>();
            if (canonical == null)
            {
                return false;
            }
            ItemData item = null;
            if (!mItems.TryGetValue(canonical.ItemType, out item))
            {
                return false;
            }

            string assetPath = canonical.GetAssetPath();
            int currentCanonicalCount = 0;
            if (!item.CanonicalCounts.TryGetValue(assetPath, out currentCanonicalCount))
            {
                return false;
            }

            if (currentCanonicalCount < numToRemove)
            {
                return false;
            }

            item.CanonicalCounts[assetPath] = currentCanonicalCount - numToRemove;
            item.TotalCount -= numToRemove;

            Services.EventsManager.TriggerEvent(GlobalEventType.kGatherableChangedInInventory,
                new InventoryItemCountChangedEvent(canonical.ItemType));

            return true;
        }

        /// <summary>
        /// Registering the same container again just overwrites its entry.
        /// </summary>
        public void RegisterContainer(GameObject container)
        {
            mContainers[container.GetInstanceID()] = container;
        }

        public void UnRegisterContainer(int containerInstanceId)
        {
            mContainers.Remove(containerInstanceId);
        }

        /// <summary>
        /// Returns the live value collection, so it reflects later registrations and removals.
        /// </summary>
        public IEnumerable<GameObject> GetContainers()
        {
            return mContainers.Values;
        }

        public bool HasContainers()
        {
            return mContainers.Count > 0;
        }

        public void RegisterBuilding(BuildingComponent building)
        {
            List<long> buildings;
            string assetPath = Services.Catalog.GetCatalog(building.gameObject).GetAssetPath();

            if (!mBuildings.TryGetValue(assetPath, out buildings))
            {
                buildings = new List<long>();
                mBuildings[assetPath] = buildings;
            }

            long objectId = building.gameObject.GetObjectId();

            // Popularity is added only the first time an object ID is registered, but the
            // building-added event fires on every call.
            if (!buildings.Contains(objectId))
            {
                buildings.Add(objectId);
                Services.Town.ChangePopularity(building.GetPopularityContribution());
            }

            Services.EventsManager.TriggerEvent(GlobalEventType.kBuildingAdded, new GameObjectEventData(building.gameObject));
        }

        public void RemoveBuilding(BuildingComponent building)
        {
            List<long> buildings;
            string assetPath = Services.Catalog.GetCatalog(building.gameObject).GetAssetPath();

            // Popularity is taken away only if the building was on record; no event is raised.
            if (mBuildings.TryGetValue(assetPath, out buildings) && buildings.Remove(building.gameObject.GetObjectId()))
            {
                Services.Town.ChangePopularity(-building.GetPopularityContribution());
            }
        }

        /// <summary>
        /// The argument must be the catalog asset path that RegisterBuilding uses as the key; an
        /// unknown key gives 0.
        /// </summary>
        public int GetBuildingCount(string catalogName)
        {
            List<long> buildings;
            if (mBuildings.TryGetValue(catalogName, out buildings))
            {
                return buildings.Count;
            }

            return 0;
        }
    }
}
