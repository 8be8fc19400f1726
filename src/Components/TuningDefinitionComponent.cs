/*
 * Abstract base component that reports, as its ITuningDefinition asset path, the resource name
 * held by a ResourceDBNameComponent on the same object.
 */
using Assets.Scripts.Components.Tuning;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{ 
    public abstract class TuningDefinitionComponent : MonoBehaviour, ITuningDefinition
    {
        public string GetAssetPath()
        {
            var resourceName = GetComponent<ResourceDBNameComponent>();
            // This returns null once ResetName has cleared the stored name.
            return resourceName.ResourceName;
        }
    }
}
