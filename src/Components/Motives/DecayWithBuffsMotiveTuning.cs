using Assets.Scripts.Interactions;
using UnityEngine;

namespace Assets.Scripts.Components.Motives
{
    /// <summary>
    /// A motive that decays by DecayPerHour each game hour between MinValue and MaxValue (a
    /// negative rate makes it recover). Its intensity rises as it falls, from 0 when full to
    /// BaseIntensity when empty. Its tracker adds the BuffAdditionTimes buffs by value band, and at
    /// the minimum the DistressInteraction (such as Die or CollapseFromExhaustion) is queued.
    /// </summary>
    public class DecayWithBuffsMotiveTuning : MotiveTuning
    {
        public int MinValue = 0;
        public int MaxValue = 100;
        public float StartingValue = 100;
        public float DecayPerHour = 1;
        public bool DecayWhileInCombat;
        /// <summary>
        /// When set, BuffAdditionTimes thresholds are percents of the maximum, not raw values.
        /// </summary>
        public bool UsePercentageTimes;
        /// <summary>
        /// Ordered from the highest threshold down.
        /// </summary>
        public BuffFloatPair[] BuffAdditionTimes;
        public InteractionDefinition DistressInteraction;

        public override int Min { get { return MinValue; } }

        public override int Max { get { return MaxValue; } }

        public override float GetStartingValue()
        {
            return StartingValue;
        }

        public override float GetNextValue(float currentValue, float hourDelta)
        {
            return currentValue - DecayPerHour * hourDelta;
        }

        public override float GetIntensity(float percentage)
        {
            return BaseIntensity * (1f - Mathf.Clamp01(percentage));
        }

        public override MotiveIntensityPair GetMotiveIntensityTracker(GameObject owner)
        {
            return new MotiveIntensityPairWithBuffs(owner, this);
        }

        /// <summary>
        /// Queues the distress interaction on the owner at MOTIVE_DISTRESS priority, unless it is
        /// already queued or running there.
        /// </summary>
        public void ApplyMotiveDistress(GameObject owner)
        {
            if (DistressInteraction == null)
            {
                return;
            }

            var queue = owner.GetComponent<InteractionQueueComponent>();
            if (queue == null || queue.HasInteraction(DistressInteraction))
            {
                return;
            }

            var data = new InteractionData(owner, owner, Interaction.InteractionPriority.MOTIVE_DISTRESS);
            queue.Add(DistressInteraction.CreateAndSetupInstance(data));
        }
    }
}
