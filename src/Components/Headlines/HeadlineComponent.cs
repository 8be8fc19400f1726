using UnityEngine;

namespace Assets.Scripts.Components.Headlines
{
    /// <summary>
    /// This class is the abstract base class for all the various iconic call-outs for interactable world objects.
    /// </summary>
    public abstract class HeadlineComponent : MonoBehaviour
    {
        public Transform RootTransform;

        private bool mVisible = true;

        public bool IsVisible { get { return mVisible; } }

        /// <summary>
        /// Toggles the whole RootTransform object, so every renderer under it is hidden together.
        /// </summary>
        public virtual void SetVisible(bool isVisible)
        {
            mVisible = isVisible;
            RootTransform.gameObject.SetActive(mVisible);
        }

        /// <summary>
        /// Called by the owner component to let the headline component do any LOD stuff or other miscellaneous things.
        /// </summary>
        public virtual void UpdateHeadline()
        {
            // For now all headline elements are 'BillBoard' elements that face the camera.
            if (IsVisible)
            {
                // Needs a camera tagged MainCamera; Camera.main is null otherwise.
                Transform cameraTransform = Camera.main.transform;
                RootTransform.LookAt(cameraTransform.position, cameraTransform.up);                
            }

            // Runs even while hidden, so subclasses such as the thought balloon can time their own
            // reappearance.
            OnUpdate();

        }

        /// <summary>
        /// Subclasses can override this to implement stuff that should happen in Update (e.g. share-of-voice elements that never billboard)
        /// </summary>
        protected abstract void OnUpdate();



    }
}
