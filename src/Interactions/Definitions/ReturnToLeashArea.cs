/*
 * Walks an actor back to the centre of its leash area once it has strayed outside. Test passes
 * only for actors that have a LeashComponent and are outside the leash, and the target is ignored.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using System.Collections;
    using UnityEngine;

    public class ReturnToLeashArea : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new ReturnToLeashAreaInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            var leash = actor.GetComponent<LeashComponent>();
            if (leash != null && !leash.IsWithinLeash())
            {
                return true;
            }

            return false;
        }

        private class ReturnToLeashAreaInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                var leash = Actor.GetComponent<LeashComponent>();
                // The route goes to the leash centre, not to the nearest point inside the leash.
                yield return RouteToLocation(leash.GetLeashCenter());
            }
        }
    }
}
