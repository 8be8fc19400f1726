/*
 * Holds the actor, target, priority, clicked point and variant for one interaction.
 * Interaction.Setup copies actor, target and priority from it, and Interaction.Priority reads this
 * object's Priority while data is attached. Priority stays a public field so callers can change it
 * after construction; TryPushAsContinuation turns AUTONOMY into AUTONOMOUS_CONTINUATION this way.
 */
using UnityEngine;

namespace Assets.Scripts.Interactions
{
    public class InteractionData
    {
        //--------------------------------------------------
        // Public Members
        //--------------------------------------------------
        public Interaction.InteractionPriority Priority = Interaction.InteractionPriority.AUTONOMY;
        private GameObject mActor;
        private GameObject mTarget;
        private Vector3 mClickedPoint;
        private InteractionDefinition.InteractionVariant mVariant;

        /// <summary>
        /// Uses Vector3.zero as the clicked point and null as the variant.
        /// </summary>
        public InteractionData(GameObject actor, GameObject target, Interaction.InteractionPriority priority) : this(actor, target, priority, Vector3.zero, null)
        {}

        public InteractionData(GameObject actor, GameObject target, Interaction.InteractionPriority priority, Vector3 clickedPoint, InteractionDefinition.InteractionVariant variant = null)
        {
            mActor = actor;
            mTarget = target;
            Priority = priority;
            mClickedPoint = clickedPoint;
            mVariant = variant;
        }

        //--------------------------------------------------
        // Public Properties
        //--------------------------------------------------
        public GameObject               Actor       { get { return mActor; } }
        public GameObject               Target      { get { return mTarget; } }
        public Vector3                  ClickedPoint  { get { return mClickedPoint; } }
        public InteractionDefinition.InteractionVariant Variant       { get { return mVariant; } }


        /// <summary>
        /// Unity's overloaded null check makes destroyed actors or targets compare equal to null,
        /// so this also fails once either object is destroyed.
        /// </summary>
        public bool IsStillValid()
        {
		    return mActor != null && mTarget != null;
	    }
    }
}
