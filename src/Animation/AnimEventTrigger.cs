using UnityEngine;

namespace Assets.Scripts.Animation
{
    /// <summary>
    /// Sits on an animator state and calls the registered callback with EventId each time that
    /// state is entered.
    /// </summary>
    public class AnimEventTrigger : StateMachineBehaviour
    {
        public delegate void AnimationEventCallback(int eventId);

        public int EventId;

        private AnimationEventCallback mCallback;

        public void SetCallback(AnimationEventCallback callback)
        {
            mCallback = callback;
        }

        public void ClearCallback()
        {
            mCallback = null;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Read once, so a callback that clears itself is still called this time.
            AnimationEventCallback callback = mCallback;
            if (callback != null)
            {
                callback(EventId);
            }
        }
    }
}
