/*
 * Routes an actor to one of the containers registered with the inventory manager, picked by the
 * base planner, and stops 2 units short of it.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Components.Routing;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components.Container
{
    public class RouteToStorageContainerPlanner : RouteToBestDestinationPlanner
    {
        protected override float GetStopDistance(GameObject destination)
        {
            return 2f;
        }

        public override IEnumerable<GameObject> GetPossibleDestinations(GameObject actor)
        {
            return Services.InventoryManager.GetContainers();
        }
    }
}
