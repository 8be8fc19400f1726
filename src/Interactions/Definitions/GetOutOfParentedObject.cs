/*
 * Undoes a parented posture. It reads the actor's current posture tuning as an
 * ObjectLinkedPostureDefinition, plays that definition's get-out animation if one is named, and
 * then pops the posture. The animation therefore plays while the actor is still attached.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Postures;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class GetOutOfParentedObject : InteractionDefinition
    {
        private class GetOutOfParentedObjectInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                PostureComponent actorPostureComponent = Actor.GetComponent<PostureComponent>();
                ObjectLinkedPostureDefinition objectLinkedPosture = actorPostureComponent.CurrentPosture.Tuning as ObjectLinkedPostureDefinition;
                // An actor whose current posture is not object-linked gets GENERIC_FAILURE, and
                // its posture is left untouched.
                if (objectLinkedPosture == null)
                {
                    AddExitReason(ExitReason.GENERIC_FAILURE);
                    yield break;
                }

                if (!string.IsNullOrEmpty(objectLinkedPosture.GetOutAnimationName))
                {
                    yield return PlayAnimation(objectLinkedPosture.GetOutAnimationName);
                }

                // The posture is popped only after the animation has finished.
                actorPostureComponent.PopPosture();
            }
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new GetOutOfParentedObjectInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }
    }
}
