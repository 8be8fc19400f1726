using Assets.Scripts.Components.Motives;
using Assets.Scripts.Service;
using System;
using UnityEngine;

namespace Assets.Scripts.Components.Stats
{
    /// <summary>
    /// Motive linked stat data wrapper that handles instances where stats values are linked to our actor's motives
    /// </summary>
    [Serializable]
    public class MotiveLinkedStatData : StatData
    {
        private Motive mLinkedMotive;
        private float mStatToMotiveMultiplier;

        /// <summary>
        /// Create a new instance of motive linked stat data
        /// </summary>
        /// <param name="owner">The owner object</param>
        /// <param name="linkedMotive">The linked motive</param>
        /// <param name="initialValue">Initial base stat value</param>
        /// <param name="statToMotiveMultiplier">Multiplies the stat value with this multiplier to get motive max value</param>
        public MotiveLinkedStatData(GameObject owner, Motive linkedMotive, int initialValue, float statToMotiveMultiplier)
            : base(owner, initialValue)
        {
            mLinkedMotive = linkedMotive;
            mStatToMotiveMultiplier = statToMotiveMultiplier;
        }

        /// <inheritdoc />
        public override void Recalculate()
        {
            base.Recalculate();
            // Runs after the base recalculation so the motive max uses the new Value; for example
            // stamina 7 with multiplier 10 gives max 70.
            UpdateLinkedMotive();
        }

        /// <summary>
        /// Update our linked motive max value
        /// </summary>
        private void UpdateLinkedMotive()
        {
            // Assumes the owner is alive and has a MotiveComponent; only a missing motive entry is
            // tolerated.
            MotiveIntensityPair linkedMotive = mOwnerRef.Get().GetComponent<MotiveComponent>().GetMotiveData(mLinkedMotive);
            if (linkedMotive != null)
            {
                linkedMotive.OverrideMaxValue(Value * mStatToMotiveMultiplier);
            }
        }
    }
}
