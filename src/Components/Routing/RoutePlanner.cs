/*
 * Base for planners that choose where an agent goes, ask a RoutingComponent to route there,
 * reserve the destination through its ReferenceListComponent and report back to an owner.
 * ExecuteRoute stores the owner, routing component and reservation type, then lets the subclass
 * choose and request a route. It reserves the destination only if the status is still Requested,
 * and returns a WaitUntil that a coroutine yields on until the status leaves Requested. The
 * routing component ends the route through OnRouteStopped, which releases the reservation, sets
 * the final status and notifies the owner. StopRouteImmediately cancels from outside and detaches
 * the owner.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components.Routing
{
  public abstract class RoutePlanner : RoutingComponent.IRouteCallback
  {
    public interface IRoutePlanOwner : ReferenceListComponent.IReferer
    {
      void OnRouteStatusChanged();
      void AttachToRoutePlanner(RoutePlanner planner);
    }

    public enum RouteStatus
    {
      NoRouteRequested,
      Requested,
      RoutedToDestination,
      RouteFailed,
    }

    public GameObject CurrentRouteDestination { get { return mCurrentRouteDestination; } }
    public RouteStatus Status { get { return mRouteStatus; } }
    public virtual IEnumerator ExecuteRoute(IRoutePlanOwner owner, RoutingComponent routingComponent, ReferenceListComponent.ReferenceType reservationType)
    {
      // mOwner is set before the subclass is asked to route, because a subclass may stop the route
      // inside that call, and that stop notifies mOwner.
      mOwner = owner;
      mOwnerDebugInfo = mOwner.GetDebugInfo();
      owner.AttachToRoutePlanner(this);

      mRoutingComponent = routingComponent;
      mRouteStatus = RoutePlanner.RouteStatus.Requested;

      mReservationType = reservationType;
      SelectDestinationAndRequestRoute();
      // A subclass that stopped at once, for example because the agent is already in range, has
      // left a final status, so nothing is reserved.
      if (mRouteStatus == RouteStatus.Requested)
      {
        ReserveDestination();
      }
      return new WaitUntil(WaitUntilRouteStatusChanges);
    }

    public virtual bool WaitUntilRouteStatusChanges()
    {
      return mRouteStatus != RouteStatus.Requested;
    }

    public void ReserveDestination()
    {
      if (mCurrentRouteDestination != null)
      {
        ReferenceListComponent refList = Utils.GetOrAddComponent<ReferenceListComponent>(mCurrentRouteDestination);
        if (mOwner == null)
        {
          Debug.Log("Owner " + mOwnerDebugInfo + " became null");
        }
        refList.TryReserve(mReservationType, mOwner, true);
        // mReserved tells ReleaseDestination that there is an entry to remove, so a second release
        // does nothing.
        mReserved = true;
      }
    }

    public void ReleaseDestination()
    {
      if (mCurrentRouteDestination != null && mReserved)
      {
        ReferenceListComponent currentRefList = mCurrentRouteDestination.GetComponent<ReferenceListComponent>();
        currentRefList.RemoveFromReferenceList(mReservationType, mOwner);
        mReserved = false;
      }
    }

    public virtual void OnRouteStopped(RoutingComponent.RouteStopReason reason)
    {
      ReleaseDestination();
      // Any reason other than Success counts as failure here.
      mRouteStatus = (reason == RoutingComponent.RouteStopReason.Success) ? RouteStatus.RoutedToDestination : RouteStatus.RouteFailed;
      if (mOwner != null)
      {
        mOwner.OnRouteStatusChanged();
      }
    }

    public void StopRouteImmediately()
    {
      if (mRoutingComponent != null)
      {
        mRoutingComponent.CancelRoute();
      }
      // Release uses mOwner, so it runs before mOwner is cleared; later stops then skip the owner
      // callback.
      if (mOwner != null)
      {
        ReleaseDestination();
        mOwner = null;
      }
    }

    protected abstract void SelectDestinationAndRequestRoute();
    protected IRoutePlanOwner mOwner;
    private string mOwnerDebugInfo;
    protected RoutingComponent mRoutingComponent;
    protected RouteStatus mRouteStatus;
    protected GameObject mCurrentRouteDestination;
    protected ReferenceListComponent.ReferenceType mReservationType;
    protected bool mReserved = false;
  }
}
