/*
 * Routes an agent to any reachable point in a band of distances around a target object, rather
 * than to the object itself. Candidate points come either from a RouteDestinationCacheComponent on
 * the target or from NavMesh samples on rings between the min and max radius. They are sorted by
 * distance to the agent and the nearest is requested first. Each CouldNotReachDestination stop
 * moves to the next candidate and requests again, until the list runs out and the route fails. The
 * class is also the IComparer for that sort, comparing by the agent's current position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components.Routing
{
  public class RouteToRadiusDestinationPlanner : RoutePlanner, IComparer<Vector3>
  {
    /// <summary>
    /// Spacing is a fraction of a full turn: 0.1 gives a step of 0.2π radians, about ten points per
    /// ring.
    /// </summary>
    public const float kDefaultSpacing = 0.1f;

    public void SetDestination(GameObject destObj)
    {
      mCurrentRouteDestination = destObj;
    }

    //=========
    // the outer radius that the entity is allowed to be within and the inner radius that they cannot be within
    // Spacing is used to determine how far apart they probe surrounding the destination.
    public void SetRadialRouteParameters(float minRadius, float maxRadius, float spacing)
    {
      // Setting parameters explicitly turns off cache-based generation in GenerateDestinations.
      mAutoGenerateParameters = false;
      mMinRadius = minRadius;
      mMaxRadius = maxRadius;
      if (mMaxRadius < mMinRadius)
      {
        Debug.LogError("Max radius is less than min radius for Route to radius destination");
        // Example: min 3 and max 2 become min 3 and max 4.
        mMaxRadius = mMinRadius + 1;
      }
      // Example: spacing 0.25 gives a step of π/2, so four directions per ring.
      mAngleStepRadians = k2PI * spacing;
    }

    protected void GenerateDestinations()
    {
      // Fresh lists are made on each call, so earlier candidates and failures are dropped; in the
      // cache case mFailedDestinations stays empty.
      mDestinationsToTry = new List<Vector3>();
      mFailedDestinations = new List<Vector3>();
      if (mAutoGenerateParameters)
      {
        var cache = Utils.GetOrAddComponent<RouteDestinationCacheComponent>(mCurrentRouteDestination);
        cache.AutoGenerate();
        mDestinationsToTry = cache.Destinations;
      }
      else
      {
        Vector3 destination = GetBestCenterOfDestination(mCurrentRouteDestination);
        GenerateRadialDestinations(destination, mMinRadius, mMaxRadius);
      }
    }

    // Generates rings of points between the inner and outer radius around the center
    protected void GenerateRadialDestinations(Vector3 center, float minRadius, float maxRadius)
    {
      //Generate points in a star pattern from center
      float distanceFromCenter = minRadius;

      // Example: min 1 and max 2 with the 0.25 ring step sample rings at 1, 1.25, 1.5, 1.75 and 2.
      while (distanceFromCenter <= maxRadius)
      {
        float angle = 0;
        while (angle < k2PI)
        {
          // Each direction is shifted by a random amount up to ±π/10, so repeated generations give
          // different points.
          float jitter = angle + UnityEngine.Random.Range(-mJitterRadians, mJitterRadians);
          float x = Mathf.Sin(jitter) * distanceFromCenter;
          float z = Mathf.Cos(jitter) * distanceFromCenter;
          Vector3 targetPos = new Vector3(center.x + x, center.y, center.z + z);
          UnityEngine.AI.NavMeshHit hit;
          // The sample snaps to a reachable NavMesh point within 0.25 units; snapping can move it
          // out of the band, so its distance is checked again below.
          bool hitPosition = UnityEngine.AI.NavMesh.SamplePosition(targetPos, out hit, 0.25f, Utils.NavMeshAreas.ReacheableMask);
          if (hitPosition)
          {
            float actualDistance = Vector3.Distance(hit.position, center);
            if (actualDistance >= minRadius && actualDistance <= maxRadius)
            {
              mDestinationsToTry.Add(hit.position);
            }
            else
            {
              mFailedDestinations.Add(targetPos);
            }
          }
          else
          {
            mFailedDestinations.Add(targetPos);
          }
          angle += mAngleStepRadians;
        }
        distanceFromCenter += mRadiusStep;
      }

      if (mDestinationsToTry.Count <= 0)
      {
        Debug.Log("Route to radius generator for " + mCurrentRouteDestination + " got NO valid points");
      }
    }

    /// <summary>
    /// If the target's current posture parents it to another object, the rings are built around
    /// that object's position instead.
    /// </summary>
    public Vector3 GetBestCenterOfDestination(GameObject destination)
    {
      var posture = destination.GetComponent<PostureComponent>();
      if (posture != null)
      {
        ParentedToObjectPosture parentedPosture = posture.CurrentPosture as ParentedToObjectPosture;
        if (parentedPosture != null)
        {
          return parentedPosture.GetLinkedObject().transform.position;
        }
      }

      return destination.transform.position;
    }

    public override IEnumerator ExecuteRoute(IRoutePlanOwner owner, RoutingComponent routingComponent, ReferenceListComponent.ReferenceType reservationType)
    {
      // Rings are built here only when a destination was set beforehand; subclasses that choose
      // the target later build them themselves.
      if (mCurrentRouteDestination != null)
      {
        GenerateDestinations();
      }
      mCurrentDestinationIndex = 0;
      return base.ExecuteRoute(owner, routingComponent, reservationType);
    }

    // Orders positions by their distance to the routing agent
    public int Compare(Vector3 x, Vector3 y)
    {
      // The agent's position is read at sort time, so the order reflects where it stands when
      // sorting happens.
      Vector3 pos = mRoutingComponent.transform.position;
      float x_Dist = Vector3.SqrMagnitude(pos - x);
      float y_Dist = Vector3.SqrMagnitude(pos - y);
      return x_Dist.CompareTo(y_Dist);
    }

    protected virtual float GetStopDistance(GameObject destination)
    {
      return 0.0f;
    }

    //Routes to the next radial destination and returns whether it found one
    protected bool SelectNextRadialDestination()
    {
      // Past the end there is nothing left to try; the lists are still handed over for debug
      // drawing.
      if (mCurrentDestinationIndex >= mDestinationsToTry.Count)
      {
        mRoutingComponent.SetDebugDestinationsToDraw(mDestinationsToTry, mFailedDestinations);
        return false;
      }
      else
      {
        // Sorting only at index 0 keeps the order fixed while later indices walk down the list.
        if (mCurrentDestinationIndex == 0)
        {
          mDestinationsToTry.Sort(this);
        }
        Vector3 bestDestination = mDestinationsToTry[mCurrentDestinationIndex];
        RoutingComponent.RouteOptions ops = RoutingComponent.RouteOptions.None;
        // Every candidate but the last asks for a full path, so a partial path fails and the next
        // candidate is tried; the last accepts a partial path.
        if (mCurrentDestinationIndex < mDestinationsToTry.Count - 1)
        {
          ops |= RoutingComponent.RouteOptions.FAIL_IF_PARTIAL;
        }
        mRoutingComponent.RouteToLocation(bestDestination, GetStopDistance(mCurrentRouteDestination), mCurrentRouteDestination, this, ops);
        mRoutingComponent.SetDebugDestinationsToDraw(mDestinationsToTry, mFailedDestinations);
        return true;
      }
    }
    
    protected override void SelectDestinationAndRequestRoute()
    {
      Vector3 agentPos = mRoutingComponent.transform.position;
      // Measured from the center the rings are built around.
      float distanceToDest = Vector3.Distance(agentPos, GetBestCenterOfDestination(mCurrentRouteDestination));
      // Already within the band: the agent turns to the target and success is reported without
      // moving.
      if (distanceToDest >= mMinRadius && distanceToDest <= mMaxRadius)
      {
        mRoutingComponent.TurnToFace(mCurrentRouteDestination);
        OnRouteStopped(RoutingComponent.RouteStopReason.Success);
      }
      else
      {
        if (!SelectNextRadialDestination())
        {
          // The index is moved to the end so the OnRouteStopped below, which increments it
          // further, finds the list exhausted and fails instead of retrying.
          mCurrentDestinationIndex = mDestinationsToTry.Count;
          mRoutingComponent.SetDebugDestinationsToDraw(null, mFailedDestinations);

          mRoutingComponent.AddToUnreachableObjects(Utils.GetObjectId(mCurrentRouteDestination));
          OnRouteStopped(RoutingComponent.RouteStopReason.CouldNotReachDestination);
        }
      }
    }

    public override void OnRouteStopped(RoutingComponent.RouteStopReason reason)
    {
      // The index advances on every stop; after a failure it points at the next candidate to try.
      mCurrentDestinationIndex++;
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
            // Example: with three candidates, the third failure leaves the index at 3 and the
            // route fails.
            if (mCurrentDestinationIndex >= mDestinationsToTry.Count)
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
      // Requested means the next candidate is being tried, so the owner is not told yet.
      if (mRouteStatus != RouteStatus.Requested && mOwner != null)
      {
        mOwner.OnRouteStatusChanged();
      }
    }

    float mAngleStepRadians = 1.0f;

    /// <summary>
    /// Upper bound of the ring band.
    /// </summary>
    protected float mMaxRadius = 1.0f;
    protected float mMinRadius = 0;
    /// <summary>
    /// Position in mDestinationsToTry of the candidate currently being routed to.
    /// </summary>
    protected int mCurrentDestinationIndex = 0;
    protected List<Vector3> mDestinationsToTry;
    protected List<Vector3> mFailedDestinations;

    const float k2PI = Mathf.PI * 2;
    /// <summary>
    /// Distance between successive rings.
    /// </summary>
    float mRadiusStep = 0.25f;
    float mJitterRadians = Mathf.PI / 10;
    bool mAutoGenerateParameters = true;
  }
}
