/*
 * Tracks a building's construction progress on a 0 to 100 scale and drives its look from it: each
 * piece in BuildOrder wears the NotYetBuilt material until progress covers its share, then gets
 * its own materials back. OnObjectPlaced starts a fresh build and IncrementProgress advances it.
 * On a load, OnLevelLoaded rebuilds the same state from the persisted progress, constructible flag
 * and furniture ids. Completion places or re-links the furniture, sums its popularity, applies the
 * walls-up view, notifies sibling components and registers the building with the inventory and the
 * town. Navmesh footprints are turned on for placed buildings and off for previews, and the
 * walls-up event switches the interior view.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

/// <summary>
/// Manages the visuals of a building
/// </summary>
namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class BuildingComponent : MonoBehaviour, IGlobalEventHandler, IPersistable, ILevelLoadedListener
    {
        /// <summary>
        /// Editor-set furniture entry: which catalog item to create, and its position and Euler
        /// rotation in the building's local space, since PlaceFurniture assigns both as local
        /// transform values.
        /// </summary>
        [System.Serializable]
        public class FurnitureLocationData
        {
            public CatalogData Catalog;
            public Vector3 Position;
            public Vector3 Rotation;
        }

        /// <summary>
        /// Pieces of the building in reveal order. Piece i gets its original materials back once
        /// progress passes its share, and each piece's tag and MeshRenderer also drive the walls-up
        /// display.
        /// </summary>
        public List<GameObject> BuildOrder;
        public List<FurnitureLocationData> InstalledFurniture;
        public SlotComponent.SlotName[] ConstructionRoutingSlots;
        public bool CanBeConstructed { get { return mCanBeConstructed; } }
        public int FurniturePopularity { get { return mFurniturePopularity; } }

        /// <summary>
        /// Progress is kept on a 0 to 100 scale, and reaching or passing this value counts as
        /// complete.
        /// </summary>
        private const float kPercentComplete = 100f;

        public float ProgressPerConstructLoop = 10f;

        /// <summary>
        /// How many townsfolk the finished building houses: completion adds it to the town's
        /// population limit, again on every load, as the limit is not saved.
        /// </summary>
        public int Housing;

        /// <summary>
        /// Object ids of the furniture created at completion, saved so that a restore can find
        /// those objects again instead of creating new ones.
        /// </summary>
        [PersistedField]
        private List<long> mInstalledFurnitureIds = new List<long>();

        /// <summary>
        /// Set by OnObjectPlaced. On load it decides whether an unfinished building resumes
        /// construction or is treated as finished.
        /// </summary>
        [PersistedField]
        private bool mCanBeConstructed;

        [PersistedField]
        private float mBuildProgress;

        /// <summary>
        /// Not saved. It is recomputed from the furniture's recipes by PlaceFurniture, or by
        /// OnCompleted on restore.
        /// </summary>
        private int mFurniturePopularity;

        /// <summary>
        /// Each renderer's materials from before its first placeholder swap, so RevertMaterial can
        /// restore them. The map is created on first use.
        /// </summary>
        private Dictionary<Renderer, Material[]> mOriginalMaterialMap;

        /// <summary>
        /// Example: a saved progress of 40 with mCanBeConstructed true puts every piece back on the
        /// placeholder and reverts the pieces that 40 already covers. With the flag false, progress
        /// jumps to 100, so UpdateVisualsBasedOnProgress completes the building and creates fresh
        /// furniture. A saved progress of 100 or more takes the restore path, which re-links the
        /// saved furniture by id.
        /// </summary>
        public void OnLevelLoaded()
        {
            if (mBuildProgress < kPercentComplete)
            {
                if (mCanBeConstructed)
                {
                    OnObjectPlaced();
                }
                else
                {
                    mBuildProgress = kPercentComplete;
                }
                UpdateVisualsBasedOnProgress();
            }
            else
            {
                OnCompleted(true);
            }

            EnableFootprint();
        }

        private void Start ()
        {
            // This is the only event type registered, which is why OnEvent ignores its arguments.
            Services.EventsManager.AddListener(GlobalEventType.kBuildingWallsUpChanged, gameObject);
        }

        /// <summary>
        /// A placement preview keeps the building's looks but must not carve or block the navmesh.
        /// </summary>
        public void SetAsVisualizer()
        {
            DisableFootprint();
        }

        /// <summary>
        /// Send a message to this component letting it know that it has been placed in the world and can
        /// start being worked on.
        /// </summary>
        public void OnObjectPlaced()
        {
            // Without a BuildOrder the building never becomes constructible, so on load it is
            // finished at once.
            if (BuildOrder != null)
            {
                foreach (var obj in BuildOrder)
                {
                    ChangeMaterial(obj, GlobalGameData.Tuning.NotYetBuilt);
                }
                mCanBeConstructed = true;
            }
            EnableFootprint();
        }

        private void EnableFootprint()
        {
            // Passing true includes inactive children, which is needed because DisableFootprint
            // deactivates these objects.
            NavMeshModifierVolume[] modifiers = GetComponentsInChildren<NavMeshModifierVolume>(true);
            foreach (NavMeshModifierVolume c in modifiers)
            {
                c.gameObject.layer = Utils.Layers.NavMeshData;
                c.gameObject.SetActive(true);
            }

            // DisableFootprint may have disabled them.
            foreach (NavMeshObstacle obstacle in GetComponentsInChildren<NavMeshObstacle>(true))
            {
                obstacle.enabled = true;
            }
        }

        private void DisableFootprint()
        {
            NavMeshModifierVolume[] modifiers = GetComponentsInChildren<NavMeshModifierVolume>(true);
            foreach (NavMeshModifierVolume c in modifiers)
            {
                // Deactivating the building's own object would disable the whole building, so a
                // volume placed there is only reported.
                if (c.gameObject != gameObject)
                {
                    c.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogWarning("NavMeshModifierVolume component found on BuildingCOmponent object. This doesn't make sense. Please move to a child object.");
                }
            }

            NavMeshObstacle[] obstacles = GetComponentsInChildren<NavMeshObstacle>();
            foreach (NavMeshObstacle obstacle in obstacles)
            {
                obstacle.enabled = false;
            }
        }

        public bool IsBuildingComplete()
        {
            return mBuildProgress >= kPercentComplete;
        }

        /// <summary>
        /// Utility to change the material on the GameObject as well as all the children
        /// </summary>
        private void ChangeMaterial(GameObject target, Material material)
        {
            if (mOriginalMaterialMap == null)
            {
                mOriginalMaterialMap = new Dictionary<Renderer, Material[]>();
            }

            // One shared array holds the single placeholder, so every renderer ends up with
            // exactly one material slot.
            Material[] materials = new[]{material};

            Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                // Only the first swap is recorded, so calling ChangeMaterial again on a piece
                // cannot overwrite the original with the placeholder.
                if (!mOriginalMaterialMap.ContainsKey(r))
                {
                    mOriginalMaterialMap[r] = r.materials;
                }
                r.materials = materials;
            }
        }

        private void RevertMaterial(GameObject target)
        {
            if (mOriginalMaterialMap == null)
            {
                return;
            }

            var renderers = target.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                // Renderers that were never swapped keep what they have. The map entry stays after
                // the revert.
                if (mOriginalMaterialMap.ContainsKey(r))
                {
                    r.materials = mOriginalMaterialMap[r];
                }
            }
        }

        private void UpdateVisualsBasedOnProgress()
        {
            if (BuildOrder != null && BuildOrder.Count > 0)
            {
                var buildSteps = BuildOrder.Count;
                // Worked example with four pieces: 100 / 4 - 1 gives 24, so the pieces revert at
                // progress 24, 48, 72 and 96 in order. Reverting an already reverted piece again
                // changes nothing.
                var percentAddedWhenPiecePlaced = kPercentComplete / buildSteps - 1f;
                for (var i = 0; i < BuildOrder.Count; i++)
                {
                    if(mBuildProgress >= (i + 1) * percentAddedWhenPiecePlaced)
                    {
                        GameObject target = BuildOrder[i];
                        RevertMaterial(target);
                    }
                }
            }

            // The completion check also runs when there is no BuildOrder.
            if(IsBuildingComplete())
            {
                OnCompleted(false);
            }
        }

        /// <summary>
        /// isRestore is true when the building was already finished in the save. Its furniture then
        /// already exists, so it is re-parented by id and its popularity summed again. Otherwise
        /// the furniture is created now.
        /// </summary>
        private void OnCompleted(bool isRestore)
        {
            if (isRestore)
            {
                mFurniturePopularity = 0;
                foreach (long i in mInstalledFurnitureIds)
                {
                    GameObject obj = Services.ObjectManager.GetObject(i);
                    if (obj != null)
                    {
                        obj.transform.parent = transform;
                        RecipeComponent recipe = Services.Catalog.GetCatalogComponent<RecipeComponent>(obj);
                        if (recipe != null)
                        {
                            mFurniturePopularity += recipe.PopularityContribution;
                        }
                    }
                }
            }
            else
            {
                PlaceFurniture();
            }

            if (Services.UI.WallsUp)
            {
                HideInterior();
            }
            else
            {
                ShowInterior();
            }

            // Tells other components on this object that construction is done; for example,
            // ContainerComponent enables itself here. DontRequireReceiver avoids an error when no
            // component handles the message.
            SendMessage("OnBuildingCompleted", null, SendMessageOptions.DontRequireReceiver);
            Services.InventoryManager.RegisterBuilding(this);
            Services.Town.ModifyPopulationLimit(Housing);
        }

        private void PlaceFurniture()
        {
            if (InstalledFurniture != null && InstalledFurniture.Count > 0)
            {
                mFurniturePopularity = 0;
                foreach (FurnitureLocationData installMe in InstalledFurniture)
                {
                    // Instantiate treats these values as world space, so the position and rotation
                    // are set again as local values right after, making the offsets relative to
                    // the building.
                    GameObject newObj = installMe.Catalog.CreateNewObject(true, transform, installMe.Position, Quaternion.Euler(installMe.Rotation));
                    newObj.transform.localPosition = installMe.Position;
                    newObj.transform.localRotation = Quaternion.Euler(installMe.Rotation);
                    // Recorded in the persisted list so a later restore finds this piece by id.
                    mInstalledFurnitureIds.Add(Utils.GetObjectId(newObj));

                    if (Services.Catalog)
                    {
                        RecipeComponent recipe = Services.Catalog.GetCatalogComponent<RecipeComponent>(newObj);
                        if (recipe != null)
                        {
                            mFurniturePopularity += recipe.PopularityContribution;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a percentage, such as 10 per call. Progress may overshoot 100 (95 + 10 gives 105),
        /// which still counts as complete, and any later call does nothing.
        /// </summary>
        public void IncrementProgress(float progressPercentage)
        {
            if(IsBuildingComplete())
            {
                return;
            }

            mBuildProgress += progressPercentage;
            UpdateVisualsBasedOnProgress();
        }

        public void ShowInterior()
        {
            bool didModifierRenderers = false;
            foreach (GameObject go in BuildOrder)
            {
                // Only pieces tagged WallsDownHidden are hidden. ShadowsOnly keeps their shadows
                // while the mesh itself is not drawn.
                if(go.tag == Utils.Tags.WallsDownHidden)
                {
                    MeshRenderer mr = go.GetComponent<MeshRenderer>();
                    if(mr != null)
                    {
                        mr.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                    }
                    didModifierRenderers = true;
                }
            }

            if(didModifierRenderers)
            {
                // Moves the building to IgnoreRaycast while its walls are down, so raycasts no
                // longer hit the building object itself.
                gameObject.layer = Utils.Layers.IgnoreRaycast;
            }
        }

        /// <summary>
        /// Undoes ShowInterior for every piece, tagged or not, and puts the building back on the
        /// GameObject layer.
        /// </summary>
        public void HideInterior()
        {
            foreach (GameObject go in BuildOrder)
            {
                MeshRenderer mr = go.GetComponent<MeshRenderer>();
                if (mr != null)
                {
                    mr.shadowCastingMode = ShadowCastingMode.On;
                }
            }
            gameObject.layer = Utils.Layers.GameObject;
        }

        // IGlobalEventHandler

        public void OnEvent(GlobalEventType eventType, BaseEventData eventData)
        {
            if(Services.UI.WallsUp)
            {
                HideInterior();
            }
            else
            {
                ShowInterior();
            }
        }
        
        private void OnDestroy()
        {
        }

        /// <summary>
        /// Determine whether furniture purchased for a room contributes to its popularity
        /// </summary>
        /// <returns></returns>
        public int GetPopularityContribution()
        {
            // Returns the building's own recipe contribution, if it has a recipe, plus the
            // furniture popularity summed at completion. The furniture part is 0 until then.
            RecipeComponent recipe = Services.Catalog.GetCatalogComponent<RecipeComponent>(gameObject);
            if(recipe != null)
            {
                return recipe.PopularityContribution + mFurniturePopularity;
            }
            return mFurniturePopularity;
        }
    }
}
