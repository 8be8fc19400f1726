/*
 * Walks the actor to face the target, plays a pickup animation, then gives the target to
 * CarryPosture so the actor carries it. Test always passes. Exit reasons are checked after the
 * route and after the animation, so an interrupted attempt never picks the object up.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using Assets.Scripts.Components.Postures;
    using System.Collections;
    using UnityEngine;

    public class PickupCarryObject : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new PickupCarryObjectInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }

        private class PickupCarryObjectInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                yield return RouteTurnToFace(Target);
                if (HasAnyExitReason)
                {
                    yield break;
                }

                yield return PlayAnimation("PickUp");
                if (HasAnyExitReason)
                {
                    yield break;
                }

                CarryPosture.PickUpCarryTarget(Actor, Target);
            }
        }
    }
}
