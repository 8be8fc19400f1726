/*
 * Extends the radius planner to pick the candidate nearest to the agent, among those the subclass
 * supplies, and then route into rings around it. Every candidate that has been routed to,
 * successfully or not, goes into an ignore set keyed by instance ID, so a failure leads to the
 * next nearest candidate. At most kMaxTries stops are allowed per ExecuteRoute. Nothing here
 * empties the ignore set, so objects stay ignored across later executions of the same planner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components.Routing
{
  public abstract class RouteToBestDestinationPlanner : RouteToRadiusDestinationPlanner
  {
    public abstract IEnumerable<GameObject> GetPossibleDestinations(GameObject actor);

    public void ForceIgnoreObject(int id)
    {
      mIgnoredGameObjects.Add(id);
    }
    
    /// <summary>
    /// Squared distance orders candidates like plain distance without a square root; lower is
    /// better.
    /// </summary>
    protected float GetScore(GameObject actor, GameObject destination)
    {      
      return (destination.transform.position - actor.transform.position).sqrMagnitude;
    }

    protected override float GetStopDistance(GameObject destination)
    {
      return 1.5f;
    }

    public override IEnumerator ExecuteRoute(IRoutePlanOwner owner, RoutingComponent routingComponent, ReferenceListComponent.ReferenceType reservationType)
    {
      // Resets the retry count for a new run; the ignore set is kept.
      mNumTries = 0;
      return base.ExecuteRoute(owner, routingComponent, reservationType);
    }

    protected override void SelectDestinationAndRequestRoute()
    {
      mCurrentRouteDestination = null;
      float bestScore = float.MaxValue;
      GameObject bestObj = null;
      var destinations = GetPossibleDestinations(mRoutingComponent.gameObject);
      foreach (var destination in destinations)
      {
        if (mIgnoredGameObjects.Contains(destination.GetInstanceID()))
        {
          continue;
        }

        float score = GetScore(mRoutingComponent.gameObject, destination);
        if (score < bestScore)
        {
          bestScore = score;
          bestObj = destination;
        }
      }

      // With no candidate left, mNumTries is forced to kMaxTries so the OnRouteStopped below,
      // after its increment, fails instead of retrying.
      if (bestObj == null)
      {
        mNumTries = kMaxTries;
        OnRouteStopped(RoutingComponent.RouteStopReason.CouldNotReachDestination);
        return;
      }

      mCurrentRouteDestination = bestObj;
      // Rings are rebuilt around the new target and the index reset, so
      // SelectNextRadialDestination sorts them and starts from the nearest point.
      mCurrentDestinationIndex = 0;
      SetDestination(bestObj);
      GenerateDestinations();
      if (!SelectNextRadialDestination())
      {
        OnRouteStopped(RoutingComponent.RouteStopReason.CouldNotReachDestination);
      }
    }

    public override void OnRouteStopped(RoutingComponent.RouteStopReason reason)
    {
      // This override replaces the radius planner's handling, so a failure moves on to another
      // object rather than to other ring points of the same one.
      mNumTries++;
      if (mCurrentRouteDestination != null)
      {
        mIgnoredGameObjects.Add(mCurrentRouteDestination.GetInstanceID());
      }
      ReleaseDestination();
      switch (reason)
      {
        case RoutingComponent.RouteStopReason.Success:
          {
            mRouteStatus = RouteStatus.RoutedToDestination;
            break;
          }
        case RoutingComponent.RouteStopReason.CouldNotReachDestination:
          {
            mCurrentRouteDestination = null;
            // Example: with kMaxTries at 10, the tenth stop fails the route; earlier failures pick
            // the next nearest unignored candidate.
            if (mNumTries >= kMaxTries)
            {
              mRouteStatus = RouteStatus.RouteFailed;
            }
            else
            {
              mRouteStatus = RouteStatus.Requested;
              SelectDestinationAndRequestRoute();
              if (mRouteStatus == RouteStatus.Requested)
              {
                ReserveDestination();
              }
              else
              {
                // The nested stop of the failed retry has told the owner already.
                return;
              }
            }
            break;
          }
        case RoutingComponent.RouteStopReason.Cancelled:
          {
            mCurrentRouteDestination = null;
            mRouteStatus = RouteStatus.RouteFailed;
            break;
          }
        default:
          {
            Debug.LogError("Unsported route stop reason " + reason);
            break;
          }
      }
      // Requested means a retry is under way, so the owner is not told yet.
      if (mRouteStatus != RouteStatus.Requested && mOwner != null)
      {
        mOwner.OnRouteStatusChanged();
      }
    }

    private HashSet<int> mIgnoredGameObjects = new HashSet<int>();
    private int mNumTries = 0;
    private const int kMaxTries = 10;
    /// <summary>
    /// Only drops the routing component reference; the ignore set and counters remain.
    /// </summary>
    public void Clear()
    {
      mRoutingComponent = null;
    }
  }
}
