/*
 * Describes the space an object needs as boxes placed relative to its origin, and tests whether a
 * candidate position and rotation is clear. A spot is blocked when any box overlaps a collider on
 * the game-object or Ignore Raycast layer that has an enabled NavMeshObstacle. Other overlapping
 * colliders do not count.
 */
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.PlaceableObject;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.UI;
using Assets.Scripts.UI.StateMachine;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class PlaceableObjectComponent : TuningDefinitionComponent, ICatalogDefinitionComponent
    {
        [Serializable]
        public class PlacementBox
        {
            /// <summary>
            /// Offset of the box centre from the candidate placement position.
            /// </summary>
            public Vector3 Center;
            /// <summary>
            /// Full extents of the box; they are halved because the overlap test takes
            /// half-extents.
            /// </summary>
            public Vector3 Size;
        }

        public PlacementBox[] PlacementBlockers;

        public bool CanPlaceAtLocation(Vector3 pos, Quaternion rotation)
        {
            // An empty array means every spot is accepted.
            foreach(PlacementBox pb in PlacementBlockers)
            {
                // Buildings whose walls are down sit on the Ignore Raycast layer; so does the
                // placement ghost, whose obstacles are disabled.
                Collider[] colliders = Physics.OverlapBox(pb.Center + pos, pb.Size / 2, rotation,
                    Assets.Scripts.Service.Utils.LayersMasks.GameObject | 1 << Assets.Scripts.Service.Utils.Layers.IgnoreRaycast);
                for(int i = 0; i < colliders.Length; ++i)
                {
                    NavMeshObstacle nmo = colliders[i].GetComponent<NavMeshObstacle>();
                    if (nmo != null && nmo.enabled)
                    {
                        // The first blocking collider ends the search, and its name is sent to the
                        // placement debug text.
                        Services.UI.AddDebugText(UIService.DebuggerMessageType.OBJECT_PLACEMENT, "Place Object Component intersects with " + colliders[i].name);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
