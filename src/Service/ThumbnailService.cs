/*
 * Renders character models into per-character RenderTextures, one request at a time, across two
 * frames. Requests go into a first-in-first-out queue. In one frame, Update takes the next request
 * and instantiates a copy of that character's model under ThumbnailContainer on the thumbnail
 * layer with its Animator running. In the following frame, Update renders that copy through
 * ThumbnailCamera into the character's texture and destroys the copy. Every requested character is
 * also remembered by GameObject instance id, so that RefreshThumbnails can queue them all again.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class ThumbnailService : MonoBehaviour, IService 
    {
        public const int kThumbnailSize = 512;
        public Camera ThumbnailCamera;
        public Transform ThumbnailContainer;
        public Shader ThumbnailCameraShader;
        private CharacterDescriptionComponent mCurrentlyRendering;
        /// <summary>
        /// Pending render requests, handled first in, first out. Duplicates are allowed, and each
        /// duplicate is rendered again.
        /// </summary>
        private List<CharacterDescriptionComponent> mThumbnailQueue = new List<CharacterDescriptionComponent>();
        /// <summary>
        /// Keyed by GameObject instance id, so repeated requests for the same character keep a
        /// single entry.
        /// </summary>
        private Dictionary<int, CharacterDescriptionComponent> mRequestedThumbnails = new Dictionary<int, CharacterDescriptionComponent>();
        private GameObject mModelCopy;

        public void ServiceInit() { }
        public void ServiceStart() { }

        /// <summary>
        /// A frame either finishes the pending render or starts a new one, never both. As a result,
        /// each model copy sits in the scene with an enabled Animator for one frame before it is
        /// drawn.
        /// </summary>
        private void Update()
        {
            // The copy is rendered and destroyed even when its character was destroyed meanwhile.
            if (mCurrentlyRendering != null || mModelCopy != null)
            {
                RenderThumbnail(mCurrentlyRendering);
                mCurrentlyRendering = null;

                if (mModelCopy != null)
                {
                    Utils.DestroyObjectSafe(mModelCopy);
                    mModelCopy = null;
                }
            }
            else if (mThumbnailQueue.Count > 0)
            {
                CharacterDescriptionComponent description = mThumbnailQueue[0];
                mThumbnailQueue.RemoveAt(0);

                // This is set even when SetupThumbnailObj returns early because there is no model.
                // In that case, the next frame's RenderThumbnail returns at once because
                // mModelCopy is null, and the slot is then cleared.
                mCurrentlyRendering = description;
                SetupThumbnailObj(description);
            }
        }

        [ContextMenu("Refresh Thumbnails")]
        private void RefreshThumbnails()
        {
            foreach (CharacterDescriptionComponent description in mRequestedThumbnails.Values)
            {
                mThumbnailQueue.Add(description);
            }
        }

        /// <summary>
        /// Invalid-register logging is switched off only while Instantiate runs. The model must
        /// contain an Animator, or the GetComponentInChildren result is null and the next line
        /// throws. AlwaysAnimate keeps the Animator updating even though no ordinary camera sees
        /// the copy.
        /// </summary>
        public void SetupThumbnailObj(CharacterDescriptionComponent characterDescription)
        {
            if (characterDescription.Model == null)
            {
                return;
            }

            Services.ObjectManager.SetLogInvalidRegisters(false);
            mModelCopy = Instantiate(characterDescription.Model, ThumbnailContainer);
            Services.ObjectManager.SetLogInvalidRegisters(true);

            mModelCopy.transform.localPosition = Vector3.zero;
            mModelCopy.transform.localRotation = Quaternion.identity;

            Animator animator = mModelCopy.GetComponentInChildren<Animator>();
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            animator.enabled = true;

            Utils.Layers.SetLayerRecursively(mModelCopy, Utils.Layers.Thumbnail);
        }

        /// <summary>
        /// The camera's target is set to the texture for this single render and then reset to null,
        /// which in Unity sends the camera's output back to the screen. Disabling the Animator
        /// afterwards leaves the copy frozen until Update destroys it.
        /// </summary>
        public void RenderThumbnail(CharacterDescriptionComponent characterDescription)
        {
            if (mModelCopy == null)
            {
                return;
            }

            RenderTexture thumbnail = characterDescription.Thumbnail;
            ThumbnailCamera.targetTexture = thumbnail;
            ThumbnailCamera.RenderWithShader(ThumbnailCameraShader, null);
            ThumbnailCamera.targetTexture = null;
            mModelCopy.GetComponentInChildren<Animator>().enabled = false;
        }

        /// <summary>
        /// Only characters that already have a texture are queued again. For a character that has
        /// never been through GetThumbnail, this call does nothing.
        /// </summary>
        public void RefreshThumbnail(CharacterDescriptionComponent characterDescription)
        {
            if (characterDescription.Thumbnail != null)
            {
                mThumbnailQueue.Add(characterDescription);
                int instanceId = characterDescription.gameObject.GetInstanceID();
                mRequestedThumbnails[instanceId] = characterDescription;
            }
        }

        /// <summary>
        /// The first call allocates a 512x512 texture with a 24-bit depth buffer, queues the
        /// character, and returns that texture before anything has been drawn into it. Later calls
        /// return the same texture without rendering again.
        /// </summary>
        public Texture GetThumbnail(CharacterDescriptionComponent characterDescription)
        {
            if (characterDescription.Thumbnail != null)
            {
                return characterDescription.Thumbnail;
            }

            GameObject characterObj = characterDescription.gameObject;
            int instanceId = characterObj.GetInstanceID();
            characterDescription.Thumbnail = new RenderTexture(kThumbnailSize, kThumbnailSize, 24);

            mThumbnailQueue.Add(characterDescription);
            mRequestedThumbnails[instanceId] = characterDescription;

            return characterDescription.Thumbnail;
        }
    }
}
