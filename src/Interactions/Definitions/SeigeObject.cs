/*
 * Makes the actor run to the target, play one attack animation and then destroy the target. Test
 * always passes. An exit reason during the route or the animation leaves the target untouched.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Service;
    using Assets.Scripts.Components;
    using System.Collections;
    using UnityEngine;

    public class SeigeObject : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new SeigeObjectObjectInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }

        private class SeigeObjectObjectInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                // The run style is requested before routing, so the approach itself is made at a
                // run.
                RequestWalkStyle(RoutingComponent.WalkStyle.Run);
                yield return RouteTurnToFace(Target);
                if (HasAnyExitReason)
                {
                    yield break;
                }

                yield return PlayAnimation("Attack_OneShot");
                if (HasAnyExitReason)
                {
                    yield break;
                }

                // The target is held in a local before unlinking, so the destroy call still has
                // it.
                var target = Target;
                UnlinkTarget();
                Utils.DestroyObjectSafe(target);
            }
        }
    }
}
