using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Service.Persistence;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Stattistic component handling all objects stats
    /// </summary>
    [DisallowMultipleComponent]
    public class StatisticComponent : MonoBehaviour, IPersistable
    {
        /// <summary>
        /// Stats not given a base value in the inspector start at -1.
        /// </summary>
        private const int UNINITIALIZED_STAT_VALUE = -1;

        /// <summary>
        /// Stat types defined in the game
        /// </summary>
        public enum StatType
        {
            UNDEFINED = 0,

            STRENGTH, // Related to our muscle mass. Affects how much weight we can carry.
            STAMINA, // Related to our endurance. Affects how long we can play active games before we get tired.
            DEXTERITY, // Related to our manual dexterity and motor skills. Affects athletic skills.
            INTELLECT, // Related to our ability to think and reason. Affects our cognitive skills.
            SPEED, // How quickly we can move from one point to another. Affects how fast we walk and run, and how fast we can finish actions.
            ARMOR, // Protection against some physical damage.
            MOOD // Describes any fairly long-lived emotional state. Mood-altering substances (i.e. alcohol) have a direct affect on this.
        };

        [System.Serializable]
        public class StatValuePair
        {
            public StatType Type;
            public int BaseValue = UNINITIALIZED_STAT_VALUE;
        }

        /// <summary>
        /// Initial Stat to give our actor
        /// </summary>
        public StatValuePair[] InitialStats;

        /// <summary>
        /// Whether start method should initialize our stats.
        /// </summary>
        public bool AutoInit;

        /// <summary>
        /// Has Init been called
        /// </summary>
        private bool mInitialized = false;

        [PersistedField]
        private Dictionary<StatType, Stats.StatData> mStatData = new Dictionary<StatType, Stats.StatData>();

        /// <summary>
        /// Stamina sets the health motive max at 10 times its value.
        /// </summary>
        static float kStaminaToHealthMultiplier = 10f;

        /// <summary>
        /// Every stat has its own sub class for handling the logic for it.
        /// </summary>
        private Stats.StatData CreateStatDataForStatType(StatType type, int initialValue)
        {
            switch (type)
            {
                case StatType.STAMINA:
                    // Only stamina is linked to a motive; every other type uses plain StatData.
                    return new Stats.MotiveLinkedStatData(this.gameObject, Motives.Motive.HEALTH, initialValue, kStaminaToHealthMultiplier);
            }

            return new Stats.StatData(this.gameObject, initialValue);
        }

        private void Start()
        {
            if (AutoInit)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Initialize our initial stats
        /// </summary>
        public void Initialize()
        {
            // Set first so that AddStat calls after this point recalculate immediately.
            mInitialized = true;

            if (InitialStats != null)
            {
                for (int i = 0; i < InitialStats.Length; i++)
                {
                    // Check if this stat hasn't already been added manually with AddStat
                    if (!mStatData.ContainsKey(InitialStats[i].Type))
                    {
                        Stats.StatData statData = CreateStatDataForStatType(InitialStats[i].Type, InitialStats[i].BaseValue);
                        mStatData.Add(InitialStats[i].Type, statData);
                        statData.Recalculate();
                    }
                }
            }
        }

        private void OnRestore()
        {
            // Current values are not persisted, so after a restore they are rebuilt from base
            // values and modifiers.
            ApplyModifiers();
        }

        /// <summary>
        /// Add new stat to our stat data
        /// </summary>
        /// <param name="statType">Stat type</param>
        /// <param name="initialValue">Base stat value</param>
        /// <returns>True if stat is added</returns>
        public bool AddStat(StatType statType, int initialValue)
        {
            if (!mStatData.ContainsKey(statType))
            {
                Stats.StatData statData = CreateStatDataForStatType(statType, initialValue);
                mStatData.Add(statType, statData);

                // Perform initial sync
                if (mInitialized)
                {
                    statData.Recalculate();
                }
               
                return true;
            }

            Debug.LogWarning("Attempting to add stat " + statType + " to " + gameObject + " when the stat already exists");
            return false;
        }

        /// <summary>
        /// Remove stat from our stat data
        /// </summary>
        /// <param name="statType">Stat type</param>
        public void RemoveStat(StatType statType)
        {
            // Modifiers that still reference the removed stat stay alive but no longer affect
            // anything.
            mStatData.Remove(statType);
        }

        public bool HasStat(StatType statType)
        {
            return mStatData.ContainsKey(statType);
        }

        public Stats.StatData GetStatData(StatType statType)
        {
            Stats.StatData data;
            if (mStatData.TryGetValue(statType, out data))
            {
                return data;
            }

            return null;
        }

        /// <summary>
        /// Get actor's stat value
        /// </summary>
        /// <param name="statType">Stat type</param>
        /// <returns>The stat value</returns>
        public float GetStatValue(StatType statType)
        {
            Stats.StatData data;
            if (mStatData.TryGetValue(statType, out data))
            {
                return data.Value;
            }

            // A missing stat reads as 0, the same as a stat whose value is 0.
            return 0;
        }

        /// <summary>
        /// The modifier starts as UNKNOWN and is not applied until a recalculation runs.
        /// </summary>
        public Stats.StatModifier CreateModifierNoApply(StatType statType)
        {
            Stats.StatData data;
            if (!mStatData.TryGetValue(statType, out data))
            {
                return null;
            }

            return data.CreateNewModifier();
        }

        public void ApplyModifiers()
        {
            foreach (Stats.StatData data in mStatData.Values)
            {
                data.Recalculate();
            }
        }
    }
}
