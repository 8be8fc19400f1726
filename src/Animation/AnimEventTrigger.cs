using UnityEngine;

namespace Assets.Scripts.Animation
{
    /// <summary>
    /// Sits on an animator state and calls the registered callback with EventId once per run of
    /// that state, when the state's normalized time reaches EventTime.
    /// </summary>
    public class AnimEventTrigger : StateMachineBehaviour
    {
        public delegate void AnimationEventCallback(int eventId);

        public int EventId;
        // Normalized state time (0 to 1) at which the event fires; 0 fires as the state is entered.
        public float EventTime;

        private AnimationEventCallback mCallback;
        private bool mFired;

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
            mFired = false;
            TryFire(stateInfo);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            TryFire(stateInfo);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            TryFire(stateInfo);
        }

        private void TryFire(AnimatorStateInfo stateInfo)
        {
            if (mFired || stateInfo.normalizedTime < EventTime)
            {
                return;
            }

            mFired = true;
            // Read once, so a callback that clears itself is still called this time.
            AnimationEventCallback callback = mCallback;
            if (callback != null)
            {
                callback(EventId);
            }
        }
    }
}
