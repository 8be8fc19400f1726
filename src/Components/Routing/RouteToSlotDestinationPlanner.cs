/*
 * Routes an agent to one of several named slots on a target object's SlotComponent. ExecuteRoute
 * first keeps only the slots whose world positions lie within 0.5 units of reachable NavMesh. Each
 * request then picks the nearest remaining slot and removes it from the list. A failed route tries
 * the next nearest slot until none remain; on success the agent is placed exactly at the slot's
 * position and rotation. SetDestination must be called before ExecuteRoute, because the slot
 * filter reads the target and the slot array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components.Routing
{
  public class RouteToSlotDestinationPlanner : RoutePlanner
  {
    public void SetDestination(GameObject destObj, SlotComponent.SlotName[] slots)
    {
      mCurrentRouteDestination = destObj;
      mSlots = slots;
    }

    public override IEnumerator ExecuteRoute(IRoutePlanOwner owner, RoutingComponent routingComponent, ReferenceListComponent.ReferenceType reservationType)
    {
      // Filtering runs before the base ExecuteRoute, because that call runs
      // SelectDestinationAndRequestRoute, which reads mValidSlots.
      SetInitialValidSlots();
      return base.ExecuteRoute(owner, routingComponent, reservationType);
    }

    void SetInitialValidSlots()
    {
      mValidSlots = new List<SlotComponent.SlotName>();
      SlotComponent slotComponent = mCurrentRouteDestination.GetComponent<SlotComponent>();
      for (int i = 0; i < mSlots.Length; ++i)
      {
        SlotComponent.SlotName slotName = mSlots[i];
        Vector3 slotPos = slotComponent.GetSlotWorldPosition(slotName);
        UnityEngine.AI.NavMeshHit hit;
        if (UnityEngine.AI.NavMesh.SamplePosition(slotPos, out hit, 0.5f, Utils.NavMeshAreas.ReacheableMask))
        {
          mValidSlots.Add(slotName);
        }
      }
    }

    protected override void SelectDestinationAndRequestRoute()
    {
      SelectSlotAndRequestRoute();
    }

    void SelectSlotAndRequestRoute()
    {
      float bestDistance = float.MaxValue;
      // UNKNOWN means no slot was picked; it stays so when mValidSlots is empty.
      SlotComponent.SlotName bestSlotName = SlotComponent.SlotName.UNKNOWN;
      SlotComponent slotComponent = mCurrentRouteDestination.GetComponent<SlotComponent>();
      Vector3 currentPosition = mRoutingComponent.gameObject.transform.position;
      foreach (var slotName in mValidSlots)
      {
        float distanceToSlot = Vector3.Distance(currentPosition, slotComponent.GetSlotWorldPosition(slotName));
        if (distanceToSlot < bestDistance)
        {
          bestDistance = distanceToSlot;
          bestSlotName = slotName;
        }
      }

      if (bestSlotName != SlotComponent.SlotName.UNKNOWN)
      {
        mChosenSlot = bestSlotName;
        // The chosen slot is removed before routing, so a retry after failure cannot choose it
        // again.
        mValidSlots.Remove(bestSlotName);
        RoutingComponent.RouteOptions ops = RoutingComponent.RouteOptions.None;
        // A partial path fails only while other slots remain to try; the last slot accepts a
        // partial path.
        if (mValidSlots.Count > 0 )
        {
          ops |= RoutingComponent.RouteOptions.FAIL_IF_PARTIAL;
        }
        mRoutingComponent.RouteToLocation(slotComponent.GetSlotWorldPosition(mChosenSlot), 0.01f, mCurrentRouteDestination, this, ops);
      }
      else
      {
        mValidSlots.Clear();
        OnRouteStopped(RoutingComponent.RouteStopReason.CouldNotReachDestination);
      }
    }

    public override void OnRouteStopped(RoutingComponent.RouteStopReason reason)
    {
      ReleaseDestination();
      switch (reason)
      {
        case RoutingComponent.RouteStopReason.Success:
          {
            SlotComponent slotComponent = mCurrentRouteDestination.GetComponent<SlotComponent>();

            // The agent is snapped onto the slot and its rotation, since the route only stops
            // within 0.01 units of it.
            mRoutingComponent.transform.position = slotComponent.GetSlotWorldPosition(mChosenSlot);
            mRoutingComponent.transform.rotation = slotComponent.GetSlotWorldRotation(mChosenSlot);

            mRouteStatus = RouteStatus.RoutedToDestination;
            break;
          }
        case RoutingComponent.RouteStopReason.CouldNotReachDestination:
          {
            if (mValidSlots.Count <= 0)
            {
              mRouteStatus = RouteStatus.RouteFailed;
            }
            else
            {
              mRouteStatus = RouteStatus.Requested;
              // Cleared before choosing again; SelectSlotAndRequestRoute sets it once a slot is
              // picked.
              mChosenSlot = SlotComponent.SlotName.UNKNOWN;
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
            // Unlike the radius planner, a cancel keeps mCurrentRouteDestination.
            mRouteStatus = RouteStatus.RouteFailed;
            break;
          }
        default:
          {
            Debug.LogError("Unsported route stop reason " + reason);
            break;
          }
      }
      // Requested means another slot is being tried, so the owner is not told yet.
      if (mRouteStatus != RouteStatus.Requested && mOwner != null)
      {
        mOwner.OnRouteStatusChanged();
      }
    }

    SlotComponent.SlotName mChosenSlot;
    List<SlotComponent.SlotName> mValidSlots;
    SlotComponent.SlotName[] mSlots;
  }
}
