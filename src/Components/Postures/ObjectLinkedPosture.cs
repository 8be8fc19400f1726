using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Components.Postures
{
    /// <summary>
    /// This describes a posture where both the actor and a linked object are in a certain state.
    /// For example, having an actor and an object linked with a rope or sitting on a bed.
    /// Generally, there is only one object that the actor can act on in this posture, so there
    /// is almost no need for more InteractionData than the scope within the Posture instance itself.
    /// This posture has both animation and locomotional restrictions for the actor.
    /// Since any object can be affected by this posture, ReferenceListComponents will be added to
    /// anything that needs it, then when a reference to a linked object is destroyed, the
    /// posture will be exited.
    /// </summary>
    [Serializable]
    public abstract class ObjectLinkedPosture : Posture, ReferenceListComponent.IReferer
    {
        /// <summary>
        /// Set to null on exit or when the linked object is destroyed. Code that may run after
        /// either must check for null.
        /// </summary>
        protected GameObjectRef mLinkedObjectRef;
        protected abstract void AttachToObject();
        protected abstract void DetachFromObject();

        public ObjectLinkedPosture(ObjectLinkedPostureDefinition postureTuning, GameObject actor, GameObject linkedObject) :
            base(postureTuning, actor) 
        {
            // Stores the object's id rather than the object, so the reference can be saved and
            // resolved after loading.
            mLinkedObjectRef = new GameObjectRef(Assets.Scripts.Service.Utils.GetObjectId(linkedObject));
        }

        public GameObject GetLinkedObject()
        {
            return mLinkedObjectRef.Get();
        }

        public GameObject GetRepresentativeObject()
        {
            // this should be replaced in the future with a linked object
            return mActorRef.Get();
        }

        public override string GetName()
        {
            return Services.Localization.LocalizeString(Tuning.LocalizedName, mActorRef.Get(), mLinkedObjectRef.Get());
        }

        public override Assets.Scripts.Interactions.Interaction GetTransitionToStanding()
        {
            var interactionDef = Tuning.TransitionToStanding;
            Assets.Scripts.Interactions.InteractionData data = new Assets.Scripts.Interactions.InteractionData(mActorRef.Get(), mLinkedObjectRef.Get(), Assets.Scripts.Interactions.Interaction.InteractionPriority.POSTURE_TRANSITION);
            return interactionDef.CreateAndSetupInstance(data);
        }

        public override bool SatisfiesStipulation(PostureStipulation stipulation, Assets.Scripts.Interactions.InteractionData data)
        {
            if (stipulation == PostureStipulation.IS_TARGET)
            {
                return mLinkedObjectRef.Get() == data.Target;
            }
            return base.SatisfiesStipulation(stipulation, data);
        }

        public override void Idle()
        {
        }

        /// <summary>
        /// Reserves the object for this posture before attaching, so its destruction calls back
        /// into OnRefDestroyed.
        /// </summary>
        public override void OnEnter()
        {
            ObjectLinkedPostureDefinition bpt = Tuning as ObjectLinkedPostureDefinition;
            GameObject linkedObject = mLinkedObjectRef.Get();
            // A null object is logged, and the posture is entered unlinked.
            if(linkedObject == null)
            {
                Debug.LogError("Attempting to link a posture to a null object. Posture name: " + bpt.LocalizedName);
                return;
            }

            ReferenceListComponent rlc = linkedObject.GetOrAddComponent<ReferenceListComponent>();
            rlc.TryReserve(ReferenceListComponent.ReferenceType.RESERVED_SINGLE, this, true);

            AttachToObject();
        }

        /// <summary>
        /// Detaches first, while both references are still valid, then releases the reservation and
        /// clears the references.
        /// </summary>
        public override void OnExit()
        {
            DetachFromObject();

            if(mLinkedObjectRef != null)
            {
                GameObject target = mLinkedObjectRef.Get();
                if (target != null)
                {
                    ReferenceListComponent rlc = target.GetComponent<ReferenceListComponent>();
                    rlc.RemoveFromReferenceList(ReferenceListComponent.ReferenceType.RESERVED_SINGLE, this);
                }
            }

            mLinkedObjectRef = null;
            mActorRef = null;
        }

        /// <summary>
        /// When the linked object is gone, it returns the actor to standing. PopPosture calls
        /// OnExit, which sees the null reference and skips the object work.
        /// </summary>
        public void OnRefDestroyed(ReferenceListComponent.ReferenceType refType, int instanceId)
        {
            mLinkedObjectRef = null;
            GameObject actor = mActorRef.Get();
            if(actor != null)
            {
                actor.GetComponent<PostureComponent>().PopPosture();
            }
        }

        public string GetDebugInfo()
        {
            return "Posture " + Tuning.name + " actor " + mActorRef.Get().name + " target: " + mLinkedObjectRef.Get().name;
        }
    }
}
