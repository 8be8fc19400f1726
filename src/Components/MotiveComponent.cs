using System.Collections.Generic;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Holds one tracker per motive a character has: its tuned motives plus those its profession
    /// adds. The trackers are saved with the character, so a loaded character keeps its values.
    /// </summary>
    [DisallowMultipleComponent]
    public class MotiveComponent : MonoBehaviour, IPersistable
    {
        [SerializeField]
        private MotiveTuning[] m_Motives;

        [PersistedField]
        private Dictionary<Motive, MotiveIntensityPair> mMotives = new Dictionary<Motive, MotiveIntensityPair>();

        [PersistedField]
        private long mLastDecayUpdateTicks;

        /// <summary>
        /// Starts over with fresh trackers for the tuned motives.
        /// </summary>
        public void Initialize()
        {
            mMotives.Clear();
            AddMotives(m_Motives);
            mLastDecayUpdateTicks = Services.DateTime.GameTicksElapsed;
        }

        /// <summary>
        /// A tuning for a motive the character already has replaces that motive's tracker.
        /// </summary>
        public void AddMotives(MotiveTuning[] motives)
        {
            if (motives == null)
            {
                return;
            }

            foreach (var tuning in motives)
            {
                mMotives[tuning.DesireType] = tuning.GetMotiveIntensityTracker(gameObject);
            }
        }

        public void RemoveMotives(MotiveTuning[] motives)
        {
            if (motives == null)
            {
                return;
            }

            foreach (var tuning in motives)
            {
                mMotives.Remove(tuning.DesireType);
            }
        }

        public IEnumerable<Motive> GetMotiveTypes()
        {
            return mMotives.Keys;
        }

        public bool HasMotive(Motive motive)
        {
            return mMotives.ContainsKey(motive);
        }

        /// <summary>
        /// Null when the character does not have this motive.
        /// </summary>
        public MotiveIntensityPair GetMotiveData(Motive motive)
        {
            MotiveIntensityPair tracker;
            mMotives.TryGetValue(motive, out tracker);
            return tracker;
        }

        /// <summary>
        /// Changes the motive's value by the amount; a motive the character lacks is ignored.
        /// </summary>
        public void ModifyMotive(Motive motive, float amount)
        {
            MotiveIntensityPair tracker;
            if (mMotives.TryGetValue(motive, out tracker))
            {
                tracker.ChangeValue(amount);
            }
        }

        /// <summary>
        /// Advances every tracker by the game hours passed since the last update.
        /// </summary>
        public void UpdateMotiveDecay()
        {
            long now = Services.DateTime.GameTicksElapsed;
            float hourDelta = (now - mLastDecayUpdateTicks) / (float)TimeConstants.kMillisecondsPerHour;
            mLastDecayUpdateTicks = now;

            foreach (var tracker in mMotives.Values)
            {
                tracker.Update(hourDelta);
            }
        }
    }
}
