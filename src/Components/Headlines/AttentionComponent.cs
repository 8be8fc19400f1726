using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Components.Headlines
{
    [DisallowMultipleComponent]
    public class AttentionComponent : HeadlineComponent
    {
        public SpriteRenderer IconRenderer;
        public SpriteRenderer BackgroundRenderer;

        /// <summary>
        /// Reference count of outstanding requests. Every RequestAttention must be matched by
        /// exactly one UnRequestAttention.
        /// </summary>
        private int mAttentionRequests = 0;

        void Start()
        {
            if (mAttentionRequests <= 0)
            {
                SetVisible(false);
            }
            else
            {
                SetVisible(true);
            }
        }

        /// <summary>
        /// Attention service(s) can call this to indicate that they may want this object to display its attention state.
        /// Attention system will be visible if anyone has requested attention on it.
        /// </summary>
        public void RequestAttention()
        {
            mAttentionRequests++;
            SetVisible(true);
        }

        /// <summary>
        /// Attention service(s) can call this after requesting attention from this object, when they no longer need it.
        /// </summary>
        public void UnRequestAttention()
        {
            mAttentionRequests--;
            // Extra unrequests can push the count below zero, and later requests then will not
            // keep the icon visible as expected.
            if (mAttentionRequests <= 0)
            {
                SetVisible(false);
            }
        }

        /// <summary>
        /// Attention only needs the base billboarding, so there is no per-frame work.
        /// </summary>
        protected override void OnUpdate() { }
    }
}
