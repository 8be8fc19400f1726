/*
 * Puts down whatever the actor carries at the reachable navmesh point nearest the actor's current
 * position. Test requires only that the actor carries something, and the target is not used. If no
 * reachable point is found, the interaction fails with ROUTE_FAILED and the actor keeps carrying.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Service;
    using Assets.Scripts.Components.Postures;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.AI;

    public class PutDownCarriedObject : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new PutDownCarriedObjectInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return CarryPosture.IsCarryingAnything(actor);
        }

        private class PutDownCarriedObjectInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                NavMeshHit navHit;
                // The search reaches up to 100 units from the actor and is limited to the
                // reachable area mask.
                if (!NavMesh.SamplePosition(Actor.transform.position, out navHit, 100, Utils.NavMeshAreas.ReacheableMask))
                {
                    AddExitReason(ExitReason.ROUTE_FAILED);
                    yield break;
                }

                yield return RouteToLocation(navHit.position);
                if (HasAnyExitReason)
                {
                    yield break;
                }

                // The object is put down only after the route finished without an exit reason.
                CarryPosture.PutDown(Actor);
            }
        }
    }
}
