using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// This component marks a game object as being able to receive inventory items from players. It
    /// must be initially disabled and will be enabled by the "levelbuilder" component after all initial
    /// rooms have been built. It will notify the inventory service when it becomes available to store something.
    /// </summary>
    [DisallowMultipleComponent]
    public class ContainerComponent : MonoBehaviour
    {
        /// <summary>
        /// Stays disabled until the building completes, so items are never stored in an unfinished
        /// building.
        /// </summary>
        private void Awake()
        {
            // Start off by being disabled for just a sec until we see if
            // its final consutrction state is or whatever
            enabled = false;
        }

        /// <summary>
        /// Receives the SendMessage from BuildingComponent.OnCompleted.
        /// </summary>
        private void OnBuildingCompleted()
        {
            enabled = true;
        }

        private void OnEnable()
        {
            Services.InventoryManager.RegisterContainer(gameObject);
        }

        private void OnDisable()
        {
            Services.InventoryManager.UnRegisterContainer(gameObject.GetInstanceID());
        }
    }
}
