/*
 * Routes to one fixed position with a stop distance the caller chooses, and passes along an
 * optional GameObject that is also the destination the base class reserves; it keeps the base
 * OnRouteStopped, so any failure ends the route without retrying.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Routing
{
  public class RouteToSingleDestinationPlanner : RoutePlanner
  {
    public void SetDestination(Vector3 destinationPosition, float stopDistance)
    {
      SetDestination(destinationPosition, null, stopDistance);
    }

    public void SetDestination(Vector3 destinationPosition, GameObject turnTo, float stopDistance)
    {
      mDestinationPosition = destinationPosition;
      // A null object means the base ExecuteRoute reserves nothing.
      mCurrentRouteDestination = turnTo;
      mStopDistance = stopDistance;
    }

    protected override void SelectDestinationAndRequestRoute()
    {
      mRoutingComponent.RouteToLocation(mDestinationPosition, mStopDistance, mCurrentRouteDestination, this, RoutingComponent.RouteOptions.None);
    }

    Vector3 mDestinationPosition;
    float mStopDistance;
  }
}
