/*
 * Routes the actor to a storage container chosen by RouteToStorageContainerPlanner. It reserves
 * with ROUTING_MULTIPLE, so several actors can head to the same container. The interaction ends on
 * arrival or on failure, and Test always passes.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Container;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class GoToNearestStorage : InteractionDefinition
    {
        private class GoToNearestStorageInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                RouteToStorageContainerPlanner storageRouter = new RouteToStorageContainerPlanner();
                yield return storageRouter.ExecuteRoute(this, Actor.GetComponent<RoutingComponent>(), ReferenceListComponent.ReferenceType.ROUTING_MULTIPLE);

                if (HasAnyExitReason)
                {
                    yield break;
                }
            }
        }

        public GoToNearestStorage()
        {

        }

        protected override Interaction CreateInteractionInstance()
        {
            return new GoToNearestStorageInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }
    }
}
