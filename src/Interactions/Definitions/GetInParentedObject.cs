/*
 * Routes the actor to one of the tuned slots on the target, then puts the actor in a posture
 * parented to that object. Both come from PostureDefinition. If GetInAnimationStateName is set,
 * the animation plays after the posture change, so it runs while the actor is already attached. A
 * failed route stops before any posture change.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Postures;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class GetInParentedObject : InteractionDefinition
    {
        /// <summary>
        /// Slots passed to RouteToSlot on the target.
        /// </summary>
        public SlotComponent.SlotName[] RoutingSlots;
        public ObjectLinkedPostureDefinition PostureDefinition;
        public string GetInAnimationStateName;

        private class GetInParentedObjectInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                GetInParentedObject def = this.InteractionDefinition as GetInParentedObject;
                yield return RouteToSlot(Target, def.RoutingSlots);

                if (HasAnyExitReason)
                {
                    yield break;
                }

                PostureComponent postureComponent = Actor.GetComponent<PostureComponent>();

                // The new posture links the actor to the target; GetOutOfParentedObject later
                // reads its tuning to leave.
                ParentedToObjectPosture parentedPosture = new ParentedToObjectPosture(def.PostureDefinition, Actor, Target);
                postureComponent.SetPosture(parentedPosture);

                if (!string.IsNullOrEmpty(def.GetInAnimationStateName))
                {
                    yield return PlayAnimation(def.GetInAnimationStateName);
                }
            }
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new GetInParentedObjectInteraction();
        }

        /// <summary>
        /// Always passes.
        /// </summary>
        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }
    }
}
