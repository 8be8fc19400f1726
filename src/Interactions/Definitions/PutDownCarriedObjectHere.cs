/*
 * Puts down the carried object near the point the user clicked, not at the actor's own position.
 * Test requires only that the actor carries something. The clicked point is snapped to reachable
 * navmesh, the actor routes there, and the object is put down only if the route finished without
 * an exit reason.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Service;
    using Assets.Scripts.Components.Postures;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.AI;

    public class PutDownCarriedObjectHere : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new PutDownCarriedObjectHereInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return CarryPosture.IsCarryingAnything(actor);
        }

        private class PutDownCarriedObjectHereInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                var userSelectedPos = Data.ClickedPoint;
                NavMeshHit navHit;
                // The search radius is only 10 units, so a click more than 10 units from any
                // reachable navmesh fails with ROUTE_FAILED and the actor does not move.
                if (!NavMesh.SamplePosition(userSelectedPos, out navHit, 10, Utils.NavMeshAreas.ReacheableMask))
                {
                    AddExitReason(ExitReason.ROUTE_FAILED);
                    yield break;
                }

                yield return RouteToLocation(navHit.position);
                if (HasAnyExitReason)
                {
                    yield break;
                }


                CarryPosture.PutDown(Actor);
            }
        }
    }
}
