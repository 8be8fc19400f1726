/*
 * Holds a crop's tuning: its growth phases in order, each with a plot model, and how many food
 * stacks one harvest gives. It also sets up plot objects to show a given phase. SetUpCropPlot
 * builds a cache of the phase models on its first call, then points the plot's
 * MeshSelectorComponent at that cache, adding the component if the plot lacks one. A negative
 * phase clears the plot, and any other phase is clamped to the last phase.
 */
using UnityEngine;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service;
using Assets.Scripts.Components.Farm;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class CropTuning : TuningDefinitionComponent
    {
        [SerializeField]
        private string m_LocalizedName;

        [SerializeField]
        private CropGrowthPhase[] m_GrowthPhases;

        [SerializeField]
        private int m_FoodStacksPerCrop = 2;

        public int FoodStacksPerCrop
        {
            get { return m_FoodStacksPerCrop; }
        }

        private GameObject[] mMeshes;

        /// <summary>
        /// The cache is built once per instance, so edits to m_GrowthPhases made after the first
        /// SetUpCropPlot call never reach mMeshes.
        /// </summary>
        private bool mInitialized;

        public CatalogData CropFoodObject;

        private void EnsureMeshesArray()
        {
            if (mInitialized)
            {
                return;
            }
            mInitialized = true;
            mMeshes = new GameObject[m_GrowthPhases.Length];
            for (int i = 0; i < m_GrowthPhases.Length; i++)
            {
                mMeshes[i] = m_GrowthPhases[i].Model;
            }
        }

        /// <returns>The growth phase data at a given index.</returns>
        public CropGrowthPhase GetGrowthPhaseData(int index)
        {
            // An out-of-range index gives null instead of throwing. FarmComponent relies on this,
            // since asking for phase -1 or the phase past the last one yields null.
            if (index < 0 || index >= m_GrowthPhases.Length)
            {
                return null;
            }
            return m_GrowthPhases[index];
        }

        public void SetUpCropPlot(GameObject plot, int growthPhase)
        {
            EnsureMeshesArray();

            MeshSelectorComponent meshSelector = plot.GetComponent<MeshSelectorComponent>();
            if (meshSelector == null)
            {
                meshSelector = plot.AddComponent<MeshSelectorComponent>();
            }
            // -1 is FarmComponent's value for an unplanted plot, so any negative phase shows an
            // empty plot.
            if (growthPhase < 0)
            {
                meshSelector.Clear();
                return;
            }
            // For example, with 3 phases a requested phase of 5 shows the model at index 2.
            growthPhase = Mathf.Clamp(growthPhase, 0, m_GrowthPhases.Length - 1);
            meshSelector.PossibleMeshes = mMeshes;
            meshSelector.SelectedIndex = growthPhase;
            meshSelector.ForceUpdateMesh();
        }
    }
}
