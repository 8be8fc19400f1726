/*
 * Chases a GameObject that may move, keeping the agent within a band of distances from it.
 * ChaseDestination must be called first to set the target, the ring parameters and the check
 * interval. After that, each poll of WaitUntilRouteStatusChanges does a check at most once per
 * interval of game ticks. The check either cancels the route when a LeashComponent says the agent
 * is outside its leash, or redirects the running route without cancelling it.
 */
using UnityEngine;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;

namespace Assets.Scripts.Components.Routing
{
  public class RouteToMovingDestinationPlanner : RouteToRadiusDestinationPlanner
  {
    public void ChaseDestination(GameObject obj, float minDistance, float maxDistance)
    {
      // The cast truncates the minutes to a whole number before they are scaled to ticks.
      mCheckDestinationValidIntervalTicks = (long)mCheckDestinationValidIntervalMinutes * TimeConstants.kMillisecondsPerMinute;
      mLastCheckTime = Services.DateTime.GameTicksElapsed;
      SetDestination(obj);
      SetRadialRouteParameters(minDistance, maxDistance, kDefaultSpacing);
    }

    //~ Try to update, if destination moved and the character has walked
    //~ MaxRadius distance after last update (reached the last specified destination).
    void UpdateIfDestinationMoved()
    {
      // Distance is measured to the target's own position, not to the posture-based center used
      // for the rings.
      float distanceToDestination = Vector3.Distance(mCurrentRouteDestination.transform.position, mRoutingComponent.transform.position);
      // Destination has moved too far so generate a spot closer
      if (distanceToDestination > mMaxRadius)
      {
        // Rings are rebuilt around the target's current center so the running route can be
        // redirected to the ring point nearest the agent.
        GenerateDestinations();
        mCurrentDestinationIndex = 0;
        // Index 0 is valid only if at least one ring point was found; otherwise the route keeps
        // its old goal.
        if (mCurrentDestinationIndex < mDestinationsToTry.Count)
        {
          mDestinationsToTry.Sort(this);
          var bestDestination = mDestinationsToTry[mCurrentDestinationIndex];
          mRoutingComponent.UpdateDestinationWithoutCancellingRoute(bestDestination);
        }
      }
      else if (distanceToDestination < mMaxRadius)
      {
        // Within mMaxRadius the goal becomes the agent's own position, so it stops where it
        // stands; exactly at mMaxRadius neither branch runs.
        mRoutingComponent.UpdateDestinationWithoutCancellingRoute(mRoutingComponent.transform.position);
      }
    }

    bool ShouldStopChasing()
    {
      LeashComponent leashComponent = mRoutingComponent.GetComponent<LeashComponent>();

      if (leashComponent != null && !leashComponent.IsWithinLeash())
      {
        return true;
      }
      return false;
    }

    public override bool WaitUntilRouteStatusChanges()
    {
      // With no target, the route is cancelled on every poll.
      if (mCurrentRouteDestination == null)
      {
        mRoutingComponent.CancelRoute();
      }
      else
      {
        long timeStamp = Services.DateTime.GameTicksElapsed;
        // Checks run only after the interval has passed since the last one; mLastCheckTime is
        // reset whether the check cancels or redirects.
        if ((timeStamp - mLastCheckTime) > mCheckDestinationValidIntervalTicks)
        {
          mLastCheckTime = timeStamp;
          if (ShouldStopChasing())
          {
            mRoutingComponent.CancelRoute();
          }
          else
          {
            UpdateIfDestinationMoved();
          }
        }
      }
      return mRouteStatus != RoutePlanner.RouteStatus.Requested;
    }

    float mCheckDestinationValidIntervalMinutes = 5;
    long mCheckDestinationValidIntervalTicks;
    long mLastCheckTime;
  }
}
