using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Shows one of several model prefabs as a child of this object (the crop plot's growth phase).
    /// </summary>
    public class MeshSelectorComponent : MonoBehaviour
    {
        public GameObject[] PossibleMeshes;
        public int SelectedIndex;

        private GameObject mShownMesh;

        /// <summary>
        /// Removes the shown model.
        /// </summary>
        public void Clear()
        {
            if (mShownMesh != null)
            {
                Destroy(mShownMesh);
                mShownMesh = null;
            }
        }

        /// <summary>
        /// Replaces the shown model with a copy of PossibleMeshes[SelectedIndex]; a null model
        /// shows nothing.
        /// </summary>
        public void ForceUpdateMesh()
        {
            Clear();
            var selectedMesh = PossibleMeshes[SelectedIndex];
            if (selectedMesh != null)
            {
                mShownMesh = Instantiate(selectedMesh, transform);
            }
        }
    }
}
