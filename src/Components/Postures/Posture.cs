/*
 * Abstract base for postures: it holds the tuning asset and a reference to the actor. It gives
 * default answers for the name, stipulations, walk style and hand-equipment display. Entering,
 * exiting, idling, the transition back to standing and whether routing is allowed are left to
 * subclasses.
 */
using Assets.Scripts.Service.Persistence;
using System;
using UnityEngine;

namespace Assets.Scripts.Components.Postures
{
    [Serializable]
    public abstract class Posture
    {
        protected PostureDefinition mTuning;
        protected GameObjectRef mActorRef;

        public Posture(PostureDefinition tuning, GameObject actor)
        {
            mTuning = tuning;
            mActorRef = new GameObjectRef(actor);
        }

        public PostureDefinition Tuning
        {
            get
            {
                return mTuning;
            }
        }

        public virtual string GetName()
        {
            return mTuning.LocalizedName;
        }

        /// <summary>
        /// Crowbar extension to allow interactions to be aware of an existing posture to decide what to do
        /// E.g., should I sit to eat?
        /// </summary>
        public virtual bool SatisfiesStipulation(PostureStipulation stipulation, Assets.Scripts.Interactions.InteractionData data)
        {
            // The base posture satisfies only the NONE stipulation. Subclasses add others, such as
            // IS_TARGET in object-linked postures.
            return stipulation == PostureStipulation.NONE;
        }

        public virtual RoutingComponent.WalkStyle GetGoHereWalkStyle()
        {
            return RoutingComponent.WalkStyle.Default;
        }

        public virtual bool ShowMainHandOffHand()
        {
            // Hand equipment is hidden by default.
            return false;
        }

        public abstract void OnEnter();

        public abstract void OnExit();

        public abstract void Idle();

        public abstract Assets.Scripts.Interactions.Interaction GetTransitionToStanding();

        public abstract bool AllowRouting();
    }
}
