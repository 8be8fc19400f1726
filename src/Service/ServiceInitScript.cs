/*
 * Bootstraps the services. RequireComponent makes Unity add each listed service to this same
 * object. Awake ensures a GlobalGameData instance exists, instantiating the serialized prefab if
 * needed and logging an error outside the editor, and then calls Services.Init. Start calls
 * Services.Start, and quitting calls Services.ShutDown. Unity runs Awake before Start on this
 * object, so Services.Init always comes before Services.Start.
 */
using UnityEngine;

namespace Assets.Scripts.Service
{
  [RequireComponent(typeof(PersistenceService))]
  [RequireComponent(typeof(CharacterDescriptionManager))]
  [RequireComponent(typeof(EventsManager))]
  [RequireComponent(typeof(InventoryManager))]
  [RequireComponent(typeof(FogOfWarService))]
  [RequireComponent(typeof(UIService))]
  [RequireComponent(typeof(HighlightService))]
  [RequireComponent(typeof(DateTimeService))]
  [RequireComponent(typeof(AlarmService))]
  [RequireComponent(typeof(AutonomySchedulerService))]
  [RequireComponent(typeof(ThumbnailService))]
  [RequireComponent(typeof(CatalogService))]
  [RequireComponent(typeof(FactionManager))]
  [RequireComponent(typeof(CombatManager))]
  [RequireComponent(typeof(ObjectManager))]
  [RequireComponent(typeof(LocalizationService))]
  [RequireComponent(typeof(ObjectiveManager))]
  [RequireComponent(typeof(TownManager))]
  [DisallowMultipleComponent]
  public class ServiceInitScript : MonoBehaviour
  {
    [SerializeField]
    GlobalGameData m_GlobalGameDataPrefab;

    void Awake()
    {
      // PersistenceService's init reads level save data through GlobalGameData.Instance, so the
      // instance is created before Services.Init runs.
      if(GlobalGameData.Instance == null)
      {
        if(Application.isEditor == false)
        {
          Debug.LogError("GlobalGameData did not exist while running not in editor mode! This is dangerous!");
        }

        Instantiate(m_GlobalGameDataPrefab);
      }

      Services.Init(gameObject);    
    }

    void Start()
    {
      Services.Start(gameObject);
    }

    private void OnApplicationQuit()
    {
      Services.ShutDown();
    }
  }
}
