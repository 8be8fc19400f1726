using Assets.Scripts.Service.Persistence;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components.Stats
{
    /// <summary>
    /// Stat data memeber with it's original base value and the current one
    /// </summary>
    [Serializable]
    public class StatData
    {
        [SerializeField]
        private int mBaseValue = 0;

        [NonSerialized]
        private int mCurrentValue = 0;

        [NonSerialized]
        private List<StatModifier> mStatModifiers;     

        protected GameObjectRef mOwnerRef;

        /// <summary>
        /// Create a new instance of a stat data
        /// </summary>
        /// <param name="owner">The owner object</param>
        /// <param name="initialValue">The base stat value</param>
        public StatData(GameObject owner, int initialValue)
        {
            mOwnerRef = new GameObjectRef(owner);
            mBaseValue = initialValue;
        }

        public int BaseValue { get { return mBaseValue; } }

        public int Value { get { return mCurrentValue; } }

        /// <summary>
        /// Recalculate the current value based on the stat logic
        /// </summary>
        public virtual void Recalculate()
        {
            // Modifiers apply in insertion order; a SET followed by an ADD differs from ADD then
            // SET. For example base 10, ADD 5, MULTIPLY 2 gives 30.
            float current = mBaseValue;
            if (mStatModifiers != null)
            {
                foreach (StatModifier mod in mStatModifiers)
                {
                    current = mod.GetAppliedValue(current);
                }
            }

            // Fractional results round to the nearest integer only after all modifiers apply.
            mCurrentValue = Mathf.RoundToInt(current);
        }

        /// <summary>
        /// Create a new modifier and add it to our list
        /// </summary>
        /// <returns>The stat modifier</returns>
        public StatModifier CreateNewModifier()
        {
            if (mStatModifiers == null)
            {
                mStatModifiers = new List<StatModifier>();
            }

            StatModifier mod = new StatModifier(this);
            // A new modifier has no effect until Recalculate is called.
            mStatModifiers.Add(mod);
            return mod;
        }

        /// <summary>
        /// Remove modifier from our list
        /// </summary>
        /// <param name="modifier">The modifier to remove</param>
        public void RemoveModifier(StatModifier modifier)
        {
            if (mStatModifiers != null)
            {
                // Removing a modifier does not recalculate the value.
                mStatModifiers.Remove(modifier);
            }
        }

        public void ChangeBaseValue(int change)
        {
            mBaseValue += change;

            Recalculate();
        }

        public void SetBaseValue(int newBaseValue)
        {
            mBaseValue = newBaseValue;
            Recalculate();
        }
    }
}
