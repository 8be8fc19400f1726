/*
 * Tracks one motive's current value for an owner object, clamped between the tuning's Min and a
 * maximum that can be overridden at runtime. The tuning supplies the starting value, how the value
 * moves on each Update over elapsed hours, and how a fraction of the range maps to an intensity.
 * Every change goes through SetValue. The buff-aware subclass overrides SetValue to add or remove
 * buffs by threshold and to apply distress when the value reaches Min. The owner is held through a
 * GameObjectRef so the subclass can look it up when it needs it.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using System;
using UnityEngine;


namespace Assets.Scripts.Components.Motives
{
    [System.Serializable]
    public class MotiveIntensityPair
    {
        private float mValue;
        /// <summary>
        /// Upper clamp bound; starts at Tuning.Max and changes only through OverrideMaxValue.
        /// </summary>
        private float mMaxValueWithOverride;
        public MotiveIntensityPair(GameObject owner, MotiveTuning tuning)
        {
            mOwnerRef = new GameObjectRef(owner);
            Tuning = tuning;
            mValue = tuning.GetStartingValue();
            mMaxValueWithOverride = Tuning.Max;
        }

        public MotiveTuning Tuning { get; private set; }

        public float Value
        {
            get
            {
                return mValue;
            }
        }

        public float MaxValueWithOverride
        {
            get
            {
                return mMaxValueWithOverride;
            }
        }

        public void OverrideMaxValue(float newMaxValue)
        {
            // Keeps the value at the same fraction of its range when the max changes. Example: Min
            // 0, value 50, old max 100 gives 0.5; a new max of 80 then gives 40.
            float percentage = mValue / (mMaxValueWithOverride - Tuning.Min);
            mMaxValueWithOverride = newMaxValue;
            float newValue = percentage * mMaxValueWithOverride;
            SetValue(newValue);
        }

        public virtual void Update(float hourDelta)
        {
            SetValue(Tuning.GetNextValue(mValue, hourDelta));
        }

        public void ChangeValue(float change)
        {
            SetValue(mValue + change);
        }

        protected virtual void SetValue(float newValue)
        {
            // Every write lands here, so Value never leaves the range from Tuning.Min to
            // mMaxValueWithOverride.
            mValue = Mathf.Clamp(newValue, Tuning.Min, mMaxValueWithOverride);
        }

        public float GetIntensity()
        {
            // Uses the same fraction as OverrideMaxValue. For example, value 30 with Min 0 and max
            // 60 passes 0.5 to the tuning.
            float percentage = mValue / (MaxValueWithOverride - Tuning.Min);
            return Tuning.GetIntensity(percentage);
        }

        protected GameObjectRef mOwnerRef;
    }

    [Serializable]
    public class MotiveIntensityPairWithBuffs : MotiveIntensityPair
    {
        public MotiveIntensityPairWithBuffs(GameObject owner, DecayWithBuffsMotiveTuning tuning)
            : base(owner, tuning)
        {
        }

        /// <summary>
        /// If the owner is in combat and the tuning disallows decay in combat, the whole time step
        /// is skipped, so the value stays frozen.
        /// </summary>
        public override void Update(float hourDelta)
        {
            var dwbmt = Tuning as DecayWithBuffsMotiveTuning;

            if (!dwbmt.DecayWhileInCombat && Services.Combat.IsInCombat(mOwnerRef.Get()))
            {
                return;
            }

            base.Update(hourDelta);
        }

        protected override void SetValue(float newValue)
        {
            base.SetValue(newValue);

            var dwbmt = Tuning as DecayWithBuffsMotiveTuning;
            var owner = mOwnerRef.Get();

            if (dwbmt.BuffAdditionTimes != null && dwbmt.BuffAdditionTimes.Length > 0)
            {
                // With UsePercentageTimes, thresholds are compared against the value as a
                // percentage of the current max. For example, value 25 of max 50 compares as 50.
                float val = dwbmt.UsePercentageTimes ? Value * 100.0f / MaxValueWithOverride : Value;

                BuffComponent bc = owner.GetComponent<BuffComponent>();
                // An entry's buff is kept only when val is at or above that entry's threshold and
                // below the previous entry's threshold. With thresholds 75, 50 and 25 and val 60,
                // only the 50 entry's buff is added and the other two are removed. Entries with a
                // null Buff are skipped but still act as the upper bound for the next entry.
                for (int i = 0; i < dwbmt.BuffAdditionTimes.Length; i++)
                {
                    BuffFloatPair buffPair = dwbmt.BuffAdditionTimes[i];
                    BuffFloatPair lowerBuffPair = i > 0 ? dwbmt.BuffAdditionTimes[i - 1] : null;

                    if (buffPair.Buff != null)
                    {
                        if (val >= buffPair.Threshold && (lowerBuffPair == null || val < lowerBuffPair.Threshold))
                        {
                            bc.AddBuff(buffPair.Buff);
                        }
                        else
                        {
                            bc.RemoveBuff(buffPair.Buff.GetAssetPath());
                        }
                    }
                }
            }

            // Distress is applied on every SetValue that leaves the value at Min, including each
            // Update while it stays there.
            if (Value <= Tuning.Min)
            {
                (Tuning as DecayWithBuffsMotiveTuning).ApplyMotiveDistress(owner);
            }
        }
    }
}
