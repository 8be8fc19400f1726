/*
 * Binds a character object to a predefined SimpleCharacterDescription and keeps the character
 * services in step with it. A fresh spawn must call OnCreate once before Start to pick the
 * description and seed motives, stats and profession. A restored character is marked created in
 * OnEnable and takes its state from the save. Start registers the character, its faction and its
 * in-use description, and renames the object. OnEnable and OnDisable add and remove the periodic
 * update and selection, OnDestroy removes the rest, and each periodic update decays motives and
 * turns mood into a town popularity change.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;
using static Assets.Scripts.Service.AutonomySchedulerService;
using Assets.Scripts.Components.Stats;
using Assets.Scripts.Components.CharacterDescription;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// This components describes a character - their name, model, motives, skills etc.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(StatisticComponent))]
    [RequireComponent(typeof(ProfessionComponent))]
    [RequireComponent(typeof(MotiveComponent))]
    public class CharacterDescriptionComponent : MonoBehaviour, IPersistable, IPeriodicallyUpdate
    {
        // The name that this character should be identified by. If empty, will generate a random name
        // based on their gender. Useful for development and for main characters
        [SerializeField]
        private string m_ForcedNameOverride;
        /// <summary>
        /// The override, when set, wins over the predefined name. Otherwise the name comes from the
        /// description, which must already be assigned.
        /// </summary>
        public string FullName
        {
            get
            {
                return string.IsNullOrEmpty(m_ForcedNameOverride) ? mCharacterDef.FullName : m_ForcedNameOverride;
            }
        }
        public bool IsFemale { get { return mCharacterDef.IsFemale; } }
        public FactionManager.FactionType Faction { get { return m_Faction; } }

        public RenderTexture Thumbnail;
        public GameObject Model;

        [SerializeField]
        [PersistedField]
        private FactionManager.FactionType m_Faction = FactionManager.FactionType.PLAYER;
        /// <summary>
        /// Persisted so selectability returns after a load, where OnEnable and Start register it
        /// again.
        /// </summary>
        [PersistedField]
        private bool m_IsSelectable;

        [PersistedField]
        private SimpleCharacterDescription mCharacterDef;

        private StatisticComponent mStatComp;
        private MotiveComponent mMotiveComp;

        /// <summary>
        /// Guards against a second OnCreate and marks that the description and stats are set. A
        /// restore sets it in OnEnable instead.
        /// </summary>
        [PersistedField]
        private bool mCreated;

        private void Awake()
        {
            mStatComp = GetComponent<StatisticComponent>();
            mMotiveComp = GetComponent<MotiveComponent>();
        }

        /// <summary>
        /// Registration happens here rather than in OnCreate, so it covers both fresh spawns and
        /// restored characters. The object id in the name tells apart characters with the same
        /// name.
        /// </summary>
        private void Start()
        {
            if (!mCreated)
            {
                Debug.LogError("Character description is not initialized when Start is called!");
            }

            long objectId = Utils.GetObjectId(gameObject);
            Services.CharacterManager.MarkDescriptionInUse(mCharacterDef);
            Services.CharacterManager.AddCharacter(gameObject);
            Services.Factions.SetFaction(objectId, m_Faction);

            gameObject.name = FullName + '(' + objectId + ')';

            if (m_IsSelectable)
            {
                OnBecomeSelectable();
            }
        }

        /// <summary>
        /// One-time setup for a new spawn, expected before Start.
        /// </summary>
        public void OnCreate(int predefinedCharacterId)
        {
            if (mCreated)
            {
                Debug.LogError("OnCreate is being called twice!! Unacceptable!");
                return;
            }

            mCreated = true;
            // Fetched again because Awake has not run yet while the object is still inactive.
            mStatComp = GetComponent<StatisticComponent>();
            mMotiveComp = GetComponent<MotiveComponent>();



            if (predefinedCharacterId != 0)
            {
                mCharacterDef = Services.CharacterManager.GetSimpleCharacterDescription(m_Faction, predefinedCharacterId);
            }

            // An id of 0, or one the manager does not resolve, falls back to the first unused
            // description for the faction.
            if (mCharacterDef == null)
            {
                var freeIds = Services.CharacterManager.GetUnusedSimpleCharacterDescriptions(m_Faction, 1);
                predefinedCharacterId = freeIds[0];
                mCharacterDef = Services.CharacterManager.GetSimpleCharacterDescription(m_Faction, predefinedCharacterId);
            }

            Services.CharacterManager.MarkDescriptionInUse(mCharacterDef);

            mMotiveComp.Initialize();
            mStatComp.Initialize();
            // Stat i of the description sets the faction's predefined stat type i. An existing
            // stat gets a new base value, and a missing one is added with that value.
            for (int i = 0; i < mCharacterDef.Stats.Length; i++)
            {
                var statType= Services.CharacterManager.GetPredefinedStatAtIndex(m_Faction, i);
                if (!mStatComp.HasStat(statType))
                {
                    mStatComp.AddStat(statType, mCharacterDef.Stats[i]);
                }
                else
                {
                    mStatComp.GetStatData(statType).SetBaseValue(mCharacterDef.Stats[i]);
                }
            }

            var objId = Utils.GetObjectId(gameObject);
            mCharacterDef.SetInstantiatedId(objId);

            GetComponent<ProfessionComponent>().Initialize();
        }

        private void OnEnable()
        {
            // A restored character skips OnCreate, because its description and stats come from the
            // save.
            if(Services.Persistence.IsRestore)
            {
                mCreated = true;
            }

            if(!mCreated)
            {
                Debug.LogError("Character description is not initialized when enabled!");
                return;
            }
            // Register to enable periodic updates to motive decay
            Services.AutonomyScheduler.RegisterPeriodicUpdate(this);
            // Before the first Start the character is not known yet; Start registers it then.
            if (m_IsSelectable && Services.CharacterManager.GetCharacter(Utils.GetObjectId(gameObject)) != null)
            {
                OnBecomeSelectable();
            }
        }

        /// <summary>
        /// Also unregisters from periodic updates, so a disabled character's motives stop decaying.
        /// </summary>
        private void OnDisable()
        {
            if (m_IsSelectable)
            {
                OnBecomeUnselectable();
            }
            // Remove the pending update schedule
            Services.AutonomyScheduler.UnRegisterPeriodicUpdate(this);
        }

        // IPeriodicallyUpdate
        public void PeriodicUpdate()
        {
            // Each tick decays motives first, then turns the current mood into a popularity change
            // for the whole town through the tuning table.
            mMotiveComp.UpdateMotiveDecay();

            // Adjust popularity based on mood
            StatData stat = mStatComp.GetStatData(StatisticComponent.StatType.MOOD);
            if (stat != null)
            {
                int value = stat.Value;
                float popularityChange = GlobalGameData.Tuning.GetPopularityChangeForMood(value);
                Services.Town.ChangePopularity(popularityChange);
            }
        }

        /// <summary>
        /// Undoes what Start registered: clears selection, removes the character from the manager
        /// and resets its faction to UNKNOWN.
        /// </summary>
        private void OnDestroy()
        {
            OnBecomeUnselectable();
            var id = Utils.GetObjectId(gameObject);
            Services.CharacterManager.RemoveCharacter(id);
            Services.Factions.SetFaction(id, FactionManager.FactionType.UNKNOWN);
        }

        /// <summary>
        /// Does nothing if the value is unchanged. Turning selection on while the object is
        /// inactive only stores the flag, and OnEnable registers it later.
        /// </summary>
        public void SetSelectable(bool isSelectable)
        {
            if(m_IsSelectable != isSelectable)
            {
                m_IsSelectable = isSelectable;
                // don't call when this is false, as it can be called from OnDisable
                if (isSelectable && gameObject.activeInHierarchy)
                {
                    OnBecomeSelectable();
                }
                else
                {
                    OnBecomeUnselectable();
                }
            }
        }

        private void OnBecomeSelectable()
        {
            Services.CharacterManager.MakeSelectable(Utils.GetObjectId(gameObject));
        }

        private void OnBecomeUnselectable()
        {
            Services.CharacterManager.RemoveSelectable(Utils.GetObjectId(gameObject));
        }

        /// <summary>
        /// Characters must come from a spawner, so an active one saved in a scene is reported in
        /// the editor.
        /// </summary>
        private void OnValidate()
        {
            if (isActiveAndEnabled)
            {
                Debug.LogError("Do not save characters in the level directly! Spawn them using a character spawner " + name, gameObject);
            }

        }

        /// <summary>
        /// Requires the description to be set, either by OnCreate or by a restore.
        /// </summary>
        public bool IsMainCharacter()
        {
            return mCharacterDef.HasFlag(SimpleCharacterDescription.CharacterFlags.MAIN_CHARACTER);
        }
    }
}
