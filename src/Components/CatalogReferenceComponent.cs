using Assets.Scripts.Service;
using Assets.Scripts.Components.Catalog;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Use this component to mark an object as being instantiated from a catalog reference.
    /// </summary>
    [DisallowMultipleComponent]
    public class CatalogReferenceComponent : MonoBehaviour
    {
        /// <summary>
        /// The catalog that this component was spawned by.
        /// </summary>
        public CatalogData Catalog;

        /// <summary>
        /// Adds interactions according to the catalog item's capabilities. Catalog must already be
        /// set when Awake runs.
        /// </summary>
        private void Awake()
        {
            if (Catalog.CanBePickedUp)
            {
                InteractionProviderComponent interactionProvider = Utils.GetOrAddComponent<InteractionProviderComponent>(gameObject);
                interactionProvider.AddInteraction(GlobalGameData.Tuning.PickUpInteraction);
            }

            // Checks the catalog object, not this instance, for the gatherable marker.
            if (Catalog.gameObject.GetComponent<GatherableItemComponent>() != null)
            {
                InteractionProviderComponent interactionProvider = Utils.GetOrAddComponent<InteractionProviderComponent>(gameObject);
                interactionProvider.AddInteraction(GlobalGameData.Tuning.GatherItemInteraction);
            }
        }

        private void OnValidate()
        {
            // If this object is not enabled, its object Id will not have been assigned and it will fall back to 0.
            // This 0 value will be serialized which is undesired (and also isn't shown to the user), so instead
            // skip this check if the object isn't enabled, since the user's workflow should be involved anyways.
            if (isActiveAndEnabled
                && GetComponent<ObjectIdComponent>() == null)
            {
                Debug.LogError("Game Object " + name + " has a catalog reference but doesn't have an ObjectIdComponent while statically present in a scene. This will lead to errors.", gameObject);
            }
        }
    }
}
