/*
 * Runs the interactive placement of a catalog object. BeginPlacement spawns a non-persisted ghost
 * copy, and each Update moves it to the 2-unit grid cell under the mouse and tints it by whether
 * the spot is free. Rotate turns the ghost in 90-degree steps. FinalizePlacement spawns the real
 * object at the ghost's pose, charges its recipe cost and sends selected characters to it, while
 * CancelPlacement removes the ghost. Update, Rotate and FinalizePlacement all use the ghost, so
 * BeginPlacement must come first. mValidPlacement, set only by Update, gates finalizing.
 */
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.UI.StateMachine;
using UnityEngine;
using Utils = Assets.Scripts.Service.Utils;

namespace Assets.Scripts.Components.PlaceableObject
{
    public class ObjectPlacer
    {
        /// <summary>
        /// Longest camera ray, in world units, that can still hit terrain.
        /// </summary>
        private const float kMaxDistanceToTerrain = 500.0f;

        /// <summary>
        /// Set by BeginPlacement; Update does nothing until it is true.
        /// </summary>
        private bool mPlacementStarted;
        private bool mValidPlacement;
        private CatalogData mCatalog;
        private GameObject mVisualizer;
        private PlaceableObjectComponent mPlaceableDefinition;

        public ObjectPlacer(PlaceableObjectComponent placeable)
        {
            mPlaceableDefinition = placeable;
            mCatalog = placeable.gameObject.GetComponent<CatalogData>();
        }

        public void BeginPlacement()
        {
            mVisualizer = mCatalog.CreateNewObject(true);

            // make this visualizer doesn't get persisted
            mVisualizer.AddComponent<NotPersistedComponent>();

            // Puts the ghost on the layer that CanPlaceAtLocation also scans. There the ghost does
            // not block placement unless it carries an enabled NavMeshObstacle.
            mVisualizer.gameObject.layer = Assets.Scripts.Service.Utils.Layers.IgnoreRaycast;

            BuildingComponent bc = mVisualizer.GetComponent<BuildingComponent>();
            if(bc != null)
            {
                bc.SetAsVisualizer();
            }

            // Matches mValidPlacement (false until an Update finds a free spot), so a ghost that
            // starts over a blocked spot shows as invalid.
            ChangeMaterial(GlobalGameData.Tuning.InvalidPlacement);

            mPlacementStarted = true;
        }

        public void CancelPlacement()
        {
            if(mVisualizer != null)
            {
                Assets.Scripts.Service.Utils.DestroyObjectSafe(mVisualizer);
                mVisualizer = null;
            }
        }

        public bool FinalizePlacement()
        {
            // Placement is refused whenever the most recent Update found the spot blocked or
            // missed the terrain.
            if(mValidPlacement)
            {
                RecipeComponent rc = mCatalog.GetComponent<RecipeComponent>();
                InventoryManager im = Services.InventoryManager;
                
                if(rc != null)
                {
                    // check that we have enough inventory to place it
                    var costs = rc.GetCost();
                    // Every cost is checked before anything is spawned or spent. A shortfall
                    // returns false with the ghost and inventory untouched, so the player can try
                    // again.
                    foreach (var cost in costs)
                    {
                        int currentInv = im.GetCount(cost.Key);
                        if (currentInv < cost.Value)
                        {
                            return false;
                        }
                    }
                }
                    
                Vector3 position = mVisualizer.transform.position;
                // Copies the ghost's position and rotation, so the real object lands exactly where
                // the player saw the ghost.
                GameObject go = mCatalog.CreateNewObject(true, null, position, mVisualizer.transform.rotation);
                BuildingComponent bc = go.GetComponent<BuildingComponent>();

                if(bc != null)
                {
                    bc.OnObjectPlaced();
                }

                Assets.Scripts.Service.Utils.DestroyObjectSafe(mVisualizer);

                // use up the inventory
                if(rc != null)
                {
                    // Items are removed only after the check above passed for every cost, so no
                    // removal exceeds what was counted.
                    var costs = rc.GetCost();
                    foreach (var cost in costs)
                    {
                        im.RemoveItemType(cost.Key, cost.Value);
                    }
                }


                // set selected character to move to the new object to do some work
                InWorldStateRTSControls.QueuePassingInteractionOnSelectedCharacters(go, position);

                return true;
            }

            return false;
        }

        private void ChangeMaterial(Material material)
        {
            Renderer[] renderers = mVisualizer.GetComponentsInChildren<Renderer>();
            for(int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].material = material;
            }
        }

        public void Rotate(int multiplier)
        {
            Vector3 rotation = mVisualizer.transform.eulerAngles;
            // A multiplier of -1 turns back by 90 degrees and 2 turns by 180; only the y angle
            // changes.
            rotation.y += multiplier * 90;
            mVisualizer.transform.eulerAngles = rotation;
        }

        public void Update()
        {
            if(mPlacementStarted)
            {
                RaycastHit hit;
                // Stays false if the ray misses terrain, so pointing off the terrain marks
                // placement invalid while the ghost keeps its last position.
                bool validPlacement = false;

                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, kMaxDistanceToTerrain, 
                    Assets.Scripts.Service.Utils.LayersMasks.Terrain))
                {
                    Vector3 point = hit.point;
                    // Snaps x and z to the nearest even number while y follows the terrain hit.
                    // For example, x 3.4 halves to 1.7, rounds to 2 and doubles to 4.
                    Vector3 newPos = new Vector3(Mathf.RoundToInt(point.x / 2) * 2, point.y, Mathf.RoundToInt(point.z / 2) * 2);
                    validPlacement = mPlaceableDefinition.CanPlaceAtLocation(newPos, mVisualizer.transform.rotation);

                    mVisualizer.transform.position = newPos;
                }

                // Materials are swapped only when validity flips, not on every frame.
                if (validPlacement != mValidPlacement)
                {
                    mValidPlacement = validPlacement;
                    ChangeMaterial(mValidPlacement ? GlobalGameData.Tuning.ValidPlacementTransparent : GlobalGameData.Tuning.InvalidPlacement);
                }
            }
        }
    }
}
