/*
 * Takes the object the actor is carrying, which is this interaction's target, to a storage
 * container and turns it into inventory. Test requires that the actor carries the target and that
 * the target has a catalog InventoryObjectComponent. Run leaves the choice of container and the
 * routing to RouteToStorageContainerPlanner. Only when the planner reports arrival is the object
 * added to the inventory manager, the carry posture popped and the object destroyed.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using Assets.Scripts.Components.Container;
    using Assets.Scripts.Components.Postures;
    using Assets.Scripts.Components.Routing;
    using Assets.Scripts.Service;
    using System.Collections;
    using UnityEngine;

    public class PlaceCarriedItemInStorage : InteractionDefinition
    {
        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            if (!CarryPosture.IsCarryingTarget(actor, target))
            {
                return false;
            }

            if (Services.Catalog.GetCatalogComponent<InventoryObjectComponent>(target) == null)
            {
                return false;
            }

            return true;
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new PlaceCarriedItemInStorageInteraction();
        }

        private class PlaceCarriedItemInStorageInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                var storageRouter = new RouteToStorageContainerPlanner();
                var refType = ReferenceListComponent.ReferenceType.ROUTING_MULTIPLE;
                yield return storageRouter.ExecuteRoute(this, Actor.GetComponent<RoutingComponent>(), refType);

                if (HasAnyExitReason)
                {
                    yield break;
                }

                // Any other route status ends the interaction quietly, and the actor keeps
                // carrying the object.
                if (storageRouter.Status == RoutePlanner.RouteStatus.RoutedToDestination)
                {
                    var carried = Target;
                    // The object is added to the inventory before it is destroyed; this order is
                    // what keeps the item from being lost.
                    Services.InventoryManager.AddGameObject(carried);

                    var postureComp = Actor.GetComponent<PostureComponent>();
                    postureComp.PopPosture();

                    UnlinkTarget();
                    Utils.DestroyObjectSafe(carried);
                    carried = null;
                }
            }
        }
    }
}
