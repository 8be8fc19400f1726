using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Marker class for terrain. This is to differentiate from props.
    /// </summary>
    public class TerrainComponent : MonoBehaviour
    {
        private void OnValidate()
        {
            // Terrain always uses the reserved static terrain object id.
            if (isActiveAndEnabled)
            {
                var objectIdComponent = Utils.GetOrAddComponent<ObjectIdComponent>(gameObject);
                // Runs on every editor validation while enabled, forcing the id to -1 each time.
                objectIdComponent.ForceAssignNewStaticObjectId(ObjectManager.kTerrainObjectId);
            }
        }
    }
}
