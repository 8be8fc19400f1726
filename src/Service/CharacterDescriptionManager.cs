/*
 * Keeps the game's character registry and the data used to create characters. ServiceInit splits
 * the first-name text assets into lines and parses each faction's predefined character CSV into a
 * FactionCharacterDefPair. GetUnusedSimpleCharacterDescriptions draws descriptions from a
 * faction's random pool and generates new ones when the pool runs dry, while MarkDescriptionInUse
 * takes a used non-repeatable one out of the pool. At runtime, spawned characters are registered
 * by object id; ids can be made selectable, only selectable ids can be selected, and one selected
 * id is the focus. Changes to these sets raise global events, most of them delayed so that several
 * changes in one frame raise a single event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.CharacterDescription;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.LevelInitialization;
using Assets.Scripts.Service.Events;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class CharacterDescriptionManager : MonoBehaviour, IService
    {
        /// <summary>
        /// "\r\n" is tried before "\n", so text with Windows line endings splits without leftover
        /// carriage returns.
        /// </summary>
        private static String[] kSeparators = new String[] { "\r\n", "\n" };
        private static char[] kCommaSeparator = new char[] { ',' };

        //Used for default character spawning
        [SerializeField]
        private CharacterSpawnPoint m_DefaultCharacterSpawner;

        public TextAsset FemaleFirstNames;
        public TextAsset MaleFirstNames;
        public FactionCharacterDefPair[] PredefinedCharacters;

        /// <summary>
        /// Every registered character, keyed by the object id from Utils.GetObjectId.
        /// </summary>
        private Dictionary<long, GameObject> mAllCharacters = new Dictionary<long, GameObject>();

        private List<long> mSelectableCharacters = new List<long>();
        /// <summary>
        /// Highest current-profession level per profession type among selectable characters,
        /// rebuilt by RecalculateMaxProfessionLevels.
        /// </summary>
        private Dictionary<ProfessionType, int> mMaxProfessionLevels = new Dictionary<ProfessionType, int>();
        private Dictionary<FactionManager.FactionType, FactionCharacterDefPair> mFactionPredefinedChars = new Dictionary<FactionManager.FactionType, FactionCharacterDefPair>();

        /// <summary>
        /// Character descriptions help create character at a game start
        /// </summary>
        private String[] mAllFemaleFirstNames;
        private String[] mAllMaleFirstNames;

        private HashSet<long> mSelectedList = new HashSet<long>();
        /// <summary>
        /// Object id of the focused character; 0 stands for no focus.
        /// </summary>
        private long mSelectedFocus = 0;

        #region Faction character description types

        /// <summary>
        /// A faction that comes programmed in will have a list of character defs possibly assigned to it
        /// </summary>
        [Serializable]
        public class FactionCharacterDefPair
        {
            public FactionManager.FactionType Faction;
            public TextAsset Characters;

            /// <summary>
            /// One stat type per CSV column after the Flags column, in column order.
            /// </summary>
            private StatisticComponent.StatType[] mPredefinedStats;
            private Dictionary<int, SimpleCharacterDescription> mSimpleCharacterDefinitions = new Dictionary<int, SimpleCharacterDescription>();
            /// <summary>
            /// Column index of the first stat; it stays -1 until a Flags header is found.
            /// </summary>
            private int mStatsStartIndex = -1;

            /// <summary>
            /// Ids eligible for random assignment: rows parsed with no flags, minus those later
            /// marked in use.
            /// </summary>
            public HashSet<int> ValidRandomIds = new HashSet<int>();

            public StatisticComponent.StatType[] PredefinedStats { get { return mPredefinedStats; } }

            public SimpleCharacterDescription GetDescription(int id)
            {
                SimpleCharacterDescription toRet;
                if (mSimpleCharacterDefinitions.TryGetValue(id, out toRet))
                {
                    return toRet;
                }
                return null;
            }

            public void AddDescription(SimpleCharacterDescription description)
            {
                mSimpleCharacterDefinitions[description.Id] = description;
            }

            /// <summary>
            /// Only takes the id out of the random pool; GetDescription still returns the
            /// description.
            /// </summary>
            public void RemoveDescription(int id)
            {
                ValidRandomIds.Remove(id);
            }

            /// <summary>
            /// Example: if Flags is the third header column (index 2) and two columns follow it,
            /// mStatsStartIndex becomes 3 and mPredefinedStats gets two slots. The first non-empty
            /// line is read as the header, and each later line becomes one description.
            /// </summary>
            public void Parse()
            {
                String[] lines = Characters.text.Split(kSeparators, StringSplitOptions.RemoveEmptyEntries);

                String[] header = lines[0].Split(kCommaSeparator);
                for (int i = 0; i < header.Length; ++i)
                {
                    if (header[i].Equals("Flags"))
                    {
                        mStatsStartIndex = i + 1;
                        int statsLength = header.Length - mStatsStartIndex;
                        mPredefinedStats = new StatisticComponent.StatType[statsLength];
                    }

                    if(mStatsStartIndex != -1 && i >= mStatsStartIndex)
                    {
                        // Stat headers are upper-cased before Enum.Parse, which matches names
                        // case-sensitively in this overload; a header that still fails is logged,
                        // and its slot keeps the enum's default value.
                        String stat = header[i].ToUpper();
                        try
                        {
                            mPredefinedStats[i - mStatsStartIndex] = (StatisticComponent.StatType)Enum.Parse(typeof(StatisticComponent.StatType), stat);
                        }
                        catch(Exception e)
                        {
                            UnityEngine.Debug.LogWarning("Unable to parse stat name " + stat + ". Error = " + e);
                        }
                    }
                }

                for (int i = 1; i < lines.Length; i++)
                {
                    SimpleCharacterDescription data = SimpleCharacterDescription.CreateFromString(lines[i], mStatsStartIndex);
                    data.DefaultFaction = Faction;
                    // Dictionary.Add throws on a repeated Id, which aborts Parse and propagates
                    // out of ServiceInit.
                    mSimpleCharacterDefinitions.Add(data.Id, data);
                    // Rows with any flag set, REPEATABLE included, are never picked at random but
                    // stay retrievable by id.
                    if(data.Flags == SimpleCharacterDescription.CharacterFlags.NONE)
                    {
                        ValidRandomIds.Add(data.Id);
                    }
                }
            }
        }

        #endregion

        //Service methods
        public void ServiceInit()
        {
            mAllFemaleFirstNames = FemaleFirstNames.text.Split(kSeparators, StringSplitOptions.RemoveEmptyEntries);
            mAllMaleFirstNames = MaleFirstNames.text.Split(kSeparators, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < PredefinedCharacters.Length; i++)
            {
                // Dictionary.Add makes a second entry for the same faction throw.
                mFactionPredefinedChars.Add(PredefinedCharacters[i].Faction, PredefinedCharacters[i]);
                PredefinedCharacters[i].Parse();
            }
        }

        /// <summary>
        /// Retrieve descriptions for character from the pool of existing not used predefined characters for a faction. 
        /// This method should be called to assign predefined characters to relevant factions
        /// </summary>
        public List<int> GetUnusedSimpleCharacterDescriptions(FactionManager.FactionType factionType, int numNeeded)
        {
            FactionCharacterDefPair definedCharactersPair;
            if (!mFactionPredefinedChars.TryGetValue(factionType, out definedCharactersPair))
            {
                // Factions without a predefined character file get null rather than an empty list.
                return null;
            }

            List<int> returnList = new List<int>();

            // The draw works on a copy, so picks within one call never repeat and the pool itself
            // only shrinks through MarkDescriptionInUse.
            List<int> copyOfFactionList = new List<int>(definedCharactersPair.ValidRandomIds);
            // Example: with pool {4, 7} and numNeeded 3, the result is 4 and 7 in random order
            // plus one newly generated id; that description is added to the faction's definitions
            // but not to its random pool.
            for (int i = 0; i < numNeeded; ++i)
            {
                if (copyOfFactionList.Count > 0)
                {
                    int randomPos = Random.Range(0, copyOfFactionList.Count);
                    returnList.Add(copyOfFactionList[randomPos]);
                    copyOfFactionList.RemoveAt(randomPos);
                }
                else
                {
                    //Generate something if nothing in list
                    SimpleCharacterDescription description = GenerateRandomCharacter(factionType, null);
                    definedCharactersPair.AddDescription(description);
                    returnList.Add(description.Id);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Takes the first four bytes of a new GUID as an int, so the id can be any int value,
        /// negative ones included.
        /// </summary>
        private int GenerateId()
        {
            //Generate a machine wide unique id. It is used to keep track of selections and campaign level stats of each character
            byte[] guid = Guid.NewGuid().ToByteArray();
            return BitConverter.ToInt32(guid, 0);
        }

        public SimpleCharacterDescription GenerateRandomCharacter(FactionManager.FactionType factionType, String nameOverride)
        {
            int id = GenerateId();

            SimpleCharacterDescription description = new SimpleCharacterDescription(id);
            // Random.value lies in [0, 1], so each sex comes up about half the time.
            description.IsFemale = Random.value > 0.5f;
            if (String.IsNullOrEmpty(nameOverride))
            {
                description.FullName = GenerateName(description.IsFemale);
            }
            else
            {
                description.FullName = nameOverride;
            }

            // Throws KeyNotFoundException for a faction with no predefined character file, because
            // the stat count comes from that file's header.
            int numPredefinedStats = mFactionPredefinedChars[factionType].PredefinedStats.Length;
            description.Stats = new int[numPredefinedStats];
            for (int i = 0; i < numPredefinedStats; ++i)
            {
                // The int overload of Random.Range excludes its maximum, so each stat is 1 to 4.
                description.Stats[i] = Random.Range(1, 5);
            }

            description.DefaultFaction = factionType;

            // The new description is not added to any faction's definitions here.
            return description;
        }
        
        /// <summary>
        /// Picks one random line of the chosen first-name list; the int Random.Range excludes its
        /// maximum, so the index stays inside the array.
        /// </summary>
        public String GenerateName(bool isFemale)
        {
            String name = null;
            if(isFemale)
            {
                name = mAllFemaleFirstNames[Random.Range(0, mAllFemaleFirstNames.Length)];
            }
            else
            {
                name = mAllMaleFirstNames[Random.Range(0, mAllMaleFirstNames.Length)];
            }
            return name;
        }

        public void MarkDescriptionInUse(SimpleCharacterDescription def)
        {
            // REPEATABLE descriptions stay in the random pool and can be handed out again.
            if (def != null && !def.HasFlag(SimpleCharacterDescription.CharacterFlags.REPEATABLE))
            {
                //Remove from the main pool of available predefined characters anf flag it as unique
                mFactionPredefinedChars[def.DefaultFaction].RemoveDescription(def.Id);
            }
        }

        public SimpleCharacterDescription GetSimpleCharacterDescription(FactionManager.FactionType factionType, int id)
        {
            if(mFactionPredefinedChars.ContainsKey(factionType))
            {
                return mFactionPredefinedChars[factionType].GetDescription(id);
            }

            return null;
        }

        public StatisticComponent.StatType GetPredefinedStatAtIndex(FactionManager.FactionType factionType, int index)
        {
            // Throws for an unknown faction or for an index outside that faction's stat columns.
            return mFactionPredefinedChars[factionType].PredefinedStats[index];
        }

        //The rest of the methods

        public void ServiceStart() { }


        /// <summary>
        /// Returns false for ids that are not selectable or are already selected. The first id
        /// added to an empty selection becomes the focus, and the delayed event means several
        /// selections in one frame raise kCharacterSelectChanged once.
        /// </summary>
        public bool AddToSelectedList(long objectId)
        {
            if (!CanBeSelected(objectId))
            {
                return false;
            }

            if (mSelectedList.Contains(objectId))
            {
                return false;
            }

            mSelectedList.Add(objectId);

            if (mSelectedList.Count == 1)
            {
                //First character selected, set this as the focus
                ChangeFocus(objectId);
            }

            Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kCharacterSelectChanged);
            return true;

        }

        public void ClearSelectedList()
        {
            mSelectedList.Clear();
            // The focus is dropped without raising kSelectedFocusCharacterChanged; only the
            // delayed selection event fires.
            mSelectedFocus = 0;
            Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kCharacterSelectChanged);
        }

        public bool IsSelected(long objectId)
        {
            return mSelectedList.Contains(objectId);
        }

        public bool HasAnyCharacterSelected()
        {
            return mSelectedList.Count > 0;
        }

        //Focus get/set
        public bool ChangeFocus(long newFocus)
        {
            // Only a selected id different from the current focus is accepted, and the focus event
            // fires at once, unlike the delayed selection events.
            if (mSelectedFocus != newFocus)
            {
                if (mSelectedList.Contains(newFocus))
                {
                    mSelectedFocus = newFocus;
                    Services.EventsManager.TriggerEvent(GlobalEventType.kSelectedFocusCharacterChanged, null);
                    return true;
                }
            }

            return false;
        }

        public bool IsFocus(long focus)
        {
            return mSelectedFocus == focus;
        }

        public GameObject GetFocusedSelectedCharacter()
        {
            GameObject toRet;
            // Returns null when the focused id, 0 included, has no registered character.
            if (mAllCharacters.TryGetValue(mSelectedFocus, out toRet))
            {
                return toRet;
            }
            return null;
        }

        public IEnumerable<GameObject> GetSelectedCharactersList()
        {
            List<GameObject> selectedList = new List<GameObject>();
            foreach (long characterId in mSelectedList)
            {
                // The indexer throws if a selected id is missing from mAllCharacters;
                // RemoveCharacter clears removed ids from the selection through RemoveSelectable.
                selectedList.Add(mAllCharacters[characterId]);
            }

            return selectedList;
        }

        //Character Manipulation
        public void AddCharacter(GameObject character)
        {
            long objectId = Utils.GetObjectId(character);
            // Re-adding an object with the same id replaces the entry, and registering does not
            // make it selectable.
            mAllCharacters[objectId] = character;
            Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kCharacterAddedOrRemoved);
        }

        public void RemoveCharacter(long objectId)
        {
            // Unknown ids are ignored and raise no event.
            if (mAllCharacters.Remove(objectId))
            {
                RemoveSelectable(objectId);
                Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kCharacterAddedOrRemoved);
            }
        }

        public GameObject GetCharacter(long characterId)
        {
            GameObject toRet;
            if (mAllCharacters.TryGetValue(characterId, out toRet))
            {
                return toRet;
            }
            return null;
        }

        public void MakeSelectable(long characterId)
        {
            // Duplicates are ignored; each new id triggers a full RecalculateMaxProfessionLevels
            // pass and an immediate kSelectableCharacterAdded event carrying the id.
            if (!mSelectableCharacters.Contains(characterId))
            {
                mSelectableCharacters.Add(characterId);
                RecalculateMaxProfessionLevels();
                Services.EventsManager.TriggerEvent(GlobalEventType.kSelectableCharacterAdded, new ObjectIdEventData(characterId));
            }
        }

        public void RemoveSelectable(long id)
        {
            if (mSelectableCharacters.Contains(id))
            {
                mSelectableCharacters.Remove(id);
                // Selection and focus are updated before the profession levels and the removal
                // event, so handlers of kSelectableCharacterRemoved see the final selection.
                if (mSelectedList.Remove(id))
                {
                    // The focus passes to another selected character, if any.
                    if (mSelectedFocus == id)
                    {
                        mSelectedFocus = 0;
                        // FirstOrDefault gives 0 for an empty selection, and ChangeFocus(0) then
                        // does nothing because the focus is already 0.
                        ChangeFocus(mSelectedList.FirstOrDefault());
                    }
                    Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kCharacterSelectChanged);
                }
                RecalculateMaxProfessionLevels();
                Services.EventsManager.TriggerEvent(GlobalEventType.kSelectableCharacterRemoved, new ObjectIdEventData(id));
            }
        }

        public bool CanBeSelected(long id)
        {
            return mSelectableCharacters.Contains(id);
        }

        public List<long> GetSelectableCharacterIds()
        {
            // Returns the internal list itself, not a copy; changing it skips the profession
            // recalculation and the events.
            return mSelectableCharacters;
        }

        public IEnumerable<GameObject> GetAllCharacters()
        {
            // A live view of the dictionary's values; adding or removing characters while
            // enumerating it throws.
            return mAllCharacters.Values;
        }

        public int GetMaxProfessionLevel(ProfessionType profType)
        {
            // Returns -1 when no selectable character has profType as its current profession.
            int maxProfLevel = -1;
            if(mMaxProfessionLevels.TryGetValue(profType, out maxProfLevel))
            {
                return maxProfLevel;
            }

            return -1;
        }

        public void RecalculateMaxProfessionLevels()
        {
            // Rebuilt from scratch, and only each character's current profession counts. Example:
            // selectable characters at levels 3 and 5 of one profession and level 2 of another
            // give 5 and 2.
            mMaxProfessionLevels.Clear();
            foreach (long playerId in mSelectableCharacters)
            {
                GameObject player = Services.CharacterManager.GetCharacter(playerId);
                ProfessionComponent professionComp = player.GetComponent<ProfessionComponent>();

                int currentMaxProfMaxLevel = -1;

                ProfessionType currentProfType = professionComp.CurrentProfession.Tuning.ProfType;
                int currentProfLevel = professionComp.CurrentProfession.Level;

                // A failed TryGetValue sets the out value to 0, so the first level seen for a
                // profession is taken directly instead of being compared.
                if (!mMaxProfessionLevels.TryGetValue(currentProfType, out currentMaxProfMaxLevel))
                {
                    currentMaxProfMaxLevel = currentProfLevel;
                }
                else if (currentProfLevel > currentMaxProfMaxLevel)
                {
                    currentMaxProfMaxLevel = currentProfLevel;
                }

                mMaxProfessionLevels[currentProfType] = currentMaxProfMaxLevel;
            }
        }

        public int GetSelectableCharacterCount()
        {
            return mSelectableCharacters.Count;
        }

        public GameObject SpawnCharacter(int simpleDescriptionId, Vector3 position, Quaternion quaterion)
        {
            return m_DefaultCharacterSpawner.SpawnCharacterStatic(simpleDescriptionId, null, position, quaterion);
        }
    }
}
