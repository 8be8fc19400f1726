/*
 * A static registry that gives the rest of the game access to its services. Init reads each
 * service component from one shared GameObject, stores it in its own static field, appends it to
 * an ordered list, and calls its ServiceInit right away, in the order listed. Start then calls
 * ServiceStart on every registered service in that same order. A service's ServiceInit can
 * therefore rely only on services registered before it, while every ServiceStart runs after all
 * services are initialized. Every accessor returns null until Init has assigned it, and ShutDown
 * only raises a flag that other code can read.
 */
using Assets.Scripts.Components;
using UnityEngine;
using Assets.Scripts.Service;
using System.Collections.Generic;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Persistence;

namespace Assets.Scripts.Service
{
    public static class Services
    {
        /// <summary>
        /// Holds the registration order. Init fills it and Start walks it. The list is null until
        /// Init runs, so calling Start first throws.
        /// </summary>
        private static List<IService> sServiceOrder;
        private static CharacterDescriptionManager mCharacterManager = null;
        private static EventsManager mEventsManager = null;
        private static InventoryManager mInventoryManager = null;
        private static UIService mUI = null;
        private static HighlightService mHighlightService = null;
        private static DateTimeService mDateTime = null;
        private static AlarmService mAlarmService = null;
        private static AutonomySchedulerService mAutonomyScheduler = null;
        private static ThumbnailService mThumbnailService = null;
        private static CatalogService mCatalog = null;
        private static FactionManager mFactions = null;
        private static CombatManager mCombat = null;
        private static PersistenceService mPersistence = null;
        private static ObjectManager mObjectManager = null;
        private static LocalizationService mLocalization = null;
        private static FogOfWarService mFogOfWar = null;
        private static ObjectiveManager mObjectives = null;
        private static TownManager mTown = null;
        /// <summary>
        /// ShutDown sets this flag, and nothing in this class ever clears it.
        /// </summary>
        public static bool IsShuttingDown = false;

        public static CharacterDescriptionManager CharacterManager { get { return mCharacterManager; } }
        public static EventsManager EventsManager { get { return mEventsManager; } }
        public static InventoryManager InventoryManager { get { return mInventoryManager; } }
        public static UIService UI { get { return mUI; } }
        public static HighlightService HighlightService { get { return mHighlightService; } }
        public static DateTimeService DateTime { get { return mDateTime; } }
        public static AlarmService AlarmService { get { return mAlarmService; } }
        public static AutonomySchedulerService AutonomyScheduler { get { return mAutonomyScheduler; } }
        public static ThumbnailService ThumbnailService { get { return mThumbnailService; } }
        public static CatalogService Catalog { get { return mCatalog; } }
        public static FactionManager Factions { get { return mFactions; } }
        public static CombatManager Combat { get { return mCombat; } }
        public static PersistenceService Persistence { get { return mPersistence; } }
        public static ObjectManager ObjectManager { get { return mObjectManager; } }
        public static LocalizationService Localization { get { return mLocalization; } }
        public static FogOfWarService FogOfWar { get { return mFogOfWar; } }
        public static ObjectiveManager Objectives { get { return mObjectives; } }
        public static TownManager Town { get { return mTown; } }

        /// <summary>
        /// Takes the component of type T from the shared object, appends it to the order list, and
        /// initializes it before returning. If the object lacks that component, Unity's
        /// GetComponent returns null: the null is added to the list and the ServiceInit call then
        /// throws.
        /// </summary>
        private static T RegisterAndInitializeService<T>(GameObject serviceObject) where T : IService
        {
            T service = serviceObject.GetComponent<T>();
            sServiceOrder.Add(service);
            service.ServiceInit();
            return service;
        }

        /// <summary>
        /// A new list is created on every call, so calling Init again discards the previous order
        /// and initializes every service again. For example, TownManager.ServiceStart reads
        /// Services.Persistence and Services.AlarmService. Because Start runs only after this whole
        /// sequence, both are set by the time it needs them.
        /// </summary>
        public static void Init(GameObject serviceObject)
        {
            sServiceOrder = new List<IService>();

            mCatalog = RegisterAndInitializeService<CatalogService>(serviceObject);
            mPersistence = RegisterAndInitializeService<PersistenceService>(serviceObject);
            mDateTime = RegisterAndInitializeService<DateTimeService>(serviceObject);
            mAlarmService = RegisterAndInitializeService<AlarmService>(serviceObject);
            mEventsManager = RegisterAndInitializeService<EventsManager>(serviceObject);
            mFogOfWar = RegisterAndInitializeService<FogOfWarService>(serviceObject);
            mObjectManager = RegisterAndInitializeService<ObjectManager>(serviceObject);

            mAutonomyScheduler = RegisterAndInitializeService<AutonomySchedulerService>(serviceObject);
            mCharacterManager = RegisterAndInitializeService<CharacterDescriptionManager>(serviceObject);
            mTown = RegisterAndInitializeService<TownManager>(serviceObject);
            mInventoryManager = RegisterAndInitializeService<InventoryManager>(serviceObject);
            mUI = RegisterAndInitializeService<UIService>(serviceObject);
            mHighlightService = RegisterAndInitializeService<HighlightService>(serviceObject);
            mThumbnailService = RegisterAndInitializeService<ThumbnailService>(serviceObject);
            mFactions = RegisterAndInitializeService<FactionManager>(serviceObject);
            mCombat = RegisterAndInitializeService<CombatManager>(serviceObject);
            mLocalization = RegisterAndInitializeService<LocalizationService>(serviceObject);
            mObjectives = RegisterAndInitializeService<ObjectiveManager>(serviceObject);
        }

        /// <summary>
        /// Must follow Init. Services start in exactly the order Init registered them.
        /// </summary>
        public static void Start(GameObject serviceObject)
        {
            foreach (IService service in sServiceOrder)
            {
                service.ServiceStart();
            }
        }

        /// <summary>
        /// Does not stop or release any service. It only sets the flag.
        /// </summary>
        public static void ShutDown()
        {
            IsShuttingDown = true;
        }
    }
}
