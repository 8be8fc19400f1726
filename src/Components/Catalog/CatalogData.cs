using Assets.Scripts.Components;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components.Catalog
{
    /// <summary>
    /// This component goes on an object to mark it as a catalog item. You basically create it
    /// by instantiating the default instance and then decorating it by changing materials, etc
    /// for secondary purchases. Do not change it's transform
    /// </summary>
    [DisallowMultipleComponent]
    public class CatalogData : TuningDefinitionComponent
    {
        public string LocalizedName;
        public string LocalizedDescription;
        public bool CanBePickedUp;
        public PersistableParentType DefaultParentType;
        public GameObject CanonicalInstance;

        /// <summary>
        /// Toggles the template's active state so the clone's Awake timing follows initiallyActive,
        /// then reactivates the template. A template without a catalog reference is cloned
        /// inactive and woken once the reference added to the clone knows its Catalog. A null
        /// parent falls back to the default parent for DefaultParentType.
        /// </summary>
        public GameObject CreateNewObject(bool initiallyActive, Transform parent, Vector3 position, Quaternion rotation)
        {
            CanonicalInstance.SetActive(initiallyActive && CanonicalInstance.GetComponent<CatalogReferenceComponent>() != null);
            if (parent == null)
            {
                parent = Services.Persistence.GetDefaultPersistenceParent(DefaultParentType);
            }

            GameObject newInstance = Object.Instantiate(CanonicalInstance, position, rotation, parent);
            CatalogReferenceComponent cat = newInstance.GetComponent<CatalogReferenceComponent>();
            if (cat == null)
            {
                cat = newInstance.AddComponent<CatalogReferenceComponent>();
            }
            // Assigned after Instantiate; when the clone starts active,
            // CatalogReferenceComponent.Awake has already run by now.
            cat.Catalog = this;

            // Every catalog spawn gets an id so the ObjectManager can track and persist it.
            Utils.GetOrAddComponent<ObjectIdComponent>(newInstance.gameObject);

            CanonicalInstance.SetActive(true);
            newInstance.SetActive(initiallyActive);
            return newInstance;
        }

        public GameObject CreateNewObject(bool initiallyActive = true)
        {
            return CreateNewObject(initiallyActive, null, Vector3.zero, Quaternion.identity);
        }
    }
}
