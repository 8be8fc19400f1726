using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Service.Objectives;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.Service.Events;

namespace Assets.Scripts.Service
{
  /// <summary>
  /// Manager for objectives set for each level. It tells you if you've met an objective or not.
  /// </summary>
  public class ObjectiveManager : MonoBehaviour, IService, IPersistable, IGlobalEventHandler
  {
    /// <summary>
    /// Defines what constitutes a won level.
    /// </summary>
    public ObjectiveDefinition[] LevelObjectives;

    public int DaysToComplete = 4;

    [PersistedField]
    private List<ObjectiveTracker> mObjectiveTrackers;

    public ObjectiveManager()
    {
    }

    // IGlobalEventHandler methods
    public void OnEvent(GlobalEventType eventType, UnityEngine.EventSystems.BaseEventData eventData)
    {
      // The trackers list is null until ServiceStart runs or a load restores it.
      if (mObjectiveTrackers != null)
      {
        foreach (ObjectiveTracker objective in mObjectiveTrackers)
        {
          // Only trackers whose tuning asked for this event type are re-evaluated.
          if (objective.Tuning.UpdateOnEvent == eventType)
          {
            objective.Update();
          }
        }
      }
    }

    // IService methods
    public void ServiceInit()
    {
    }

    public void ServiceStart()
    {     
      // A non-null list here means it was restored from a save. Rebuilding it would lose the met
      // history.
      if (mObjectiveTrackers == null)
      {
        mObjectiveTrackers = new List<ObjectiveTracker>();
        foreach (ObjectiveDefinition def in LevelObjectives)
        {
          mObjectiveTrackers.Add(new ObjectiveTracker(def));
        }
      }

      // Runs after restore as well as on a fresh start, because listeners are not persisted.
      ListenToEvents();
    }

    private void ListenToEvents()
    {
      foreach (ObjectiveTracker tracker in mObjectiveTrackers)
      {
        if (tracker.Tuning.UpdateOnEvent != GlobalEventType.kUnknown)
        {
          // kUnknown means the tracker is never updated through events.
          Services.EventsManager.AddListener(tracker.Tuning.UpdateOnEvent, gameObject);
        }
      }
    }

    /// <summary>
    /// Get the definition and corresponding met history for all objectives
    /// </summary>
    public IEnumerable<ObjectiveTracker> GetObjectives()
    {
      return mObjectiveTrackers;
    }
  }
}
