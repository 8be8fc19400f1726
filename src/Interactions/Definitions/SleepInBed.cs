/*
 * Lets an actor sleep in the bed it targets, raising its energy motive on each loop tick until the
 * motive is full or a time cap is reached. The time of day decides whether the sleep is a nap:
 * hours strictly between SleepEndHour and SleepStartHour are a nap. That choice changes the
 * displayed name, the autonomy score, the energy rate and the cap. Test needs an energy motive,
 * and autonomous use also needs a large enough energy deficit. Run reserves the bed before it
 * sleeps, and when the loop ends it may push a transition to standing.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using Assets.Scripts.Components.Motives;
    using Assets.Scripts.Components.Postures;
    using Assets.Scripts.Service;
    using Assets.Scripts.Service.DateTime;
    using System.Collections;
    using UnityEngine;

    public class SleepInBed : InteractionDefinition
    {
        public string NapLocalizedName;

        /// <summary>
        /// Hours of the day; the full-sleep window runs from SleepStartHour, past midnight, to
        /// SleepEndHour.
        /// </summary>
        public int SleepStartHour = 18;
        public int SleepEndHour = 5;

        /// <summary>
        /// Energy gained per game hour; Run turns it into a per-minute rate.
        /// </summary>
        public int EnergyGainPerHourSleep = 4;
        public int EnergyGainPerHourNap = 2;

        public int MaxSleepHours = 4;
        public int MaxNapHours = 2;

        /// <summary>
        /// Example: a maximum of 100 and a value of 95 leaves a deficit of 5, below the default of
        /// 10, so autonomous sleep is refused. User-directed sleep skips this check.
        /// </summary>
        public int MinEnergyDeficitBeforeAutonomousSleep = 10;

        public float NapAutonomyScoreMultiplier = 0.5f;

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            var motives = actor.GetComponent<MotiveComponent>();

            if (motives == null)
            {
                return false;
            }

            var energyMotive = motives.GetMotiveData(Motive.ENERGY);
            if (energyMotive == null)
            {
                return false;
            }

            if (isAutonomous)
            {
                var energyDeficit = energyMotive.MaxValueWithOverride - energyMotive.Value;
                if (energyDeficit < MinEnergyDeficitBeforeAutonomousSleep)
                {
                    return false;
                }
            }

            return true;
        }

        public override string GetLocalizedName(InteractionData data)
        {
            if (this.IsNap())
            {
                return NapLocalizedName;
            }

            return base.GetLocalizedName(data);
        }

        public bool IsNap()
        {
            float timeOfDay = Services.DateTime.GetHourOfDay();
            // Both comparisons are strict. With the defaults, hour 12 is a nap, and hours 18, 5
            // and 3 are full sleep; a fractional hour such as 5.5 counts as a nap.
            return timeOfDay < SleepStartHour && timeOfDay > SleepEndHour;
        }

        public override float GetScoreMultiplier(InteractionData data)
        {
            if (this.IsNap())
            {
                return NapAutonomyScoreMultiplier;
            }

            return base.GetScoreMultiplier(data);
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new SleepInBedInteraction();
        }

        private class SleepInBedInteraction : Interaction
        {
            private float mEnergyGainPerMinute;

            public override IEnumerator Run()
            {
                // The bed must be reserved before sleeping; if reservation fails, the interaction
                // ends with FAILED_TO_RESERVE.
                if (!ReserveTarget())
                {
                    AddExitReason(ExitReason.FAILED_TO_RESERVE);
                    yield break;
                }

                var def = this.InteractionDefinition as SleepInBed;

                float energyGain = def.IsNap() ? def.EnergyGainPerHourNap : def.EnergyGainPerHourSleep;
                // The per-hour gain is spread over kMinutesPerHour to give the gain per game
                // minute used in OnSleepLoop.
                mEnergyGainPerMinute = energyGain * (1f / TimeConstants.kMinutesPerHour);

                // The cap is converted from hours to minutes. For example, a full sleep with the
                // default of 4 hours allows 4 × kMinutesPerHour minutes.
                var maxSleepTime = (def.IsNap() ? def.MaxNapHours : def.MaxSleepHours) * TimeConstants.kMinutesPerHour;

                // DoLoop runs for at most maxSleepTime and calls OnSleepLoop with the minutes
                // elapsed on each tick.
                yield return DoLoop(maxSleepTime,
                    ExitReason.SUCCESS | ExitReason.HIGHER_PRIORITY_NEXT,
                    OnSleepLoop);

                // Got up according to the above loop timing expectations
                if (!HasAnyExitReason)
                {
                    // Body is no longer laid out, bur rather on the stomach. Wake up correctly.
                    var posComp = Actor.GetComponent<PostureComponent>();
                    // A standing transition is pushed only when the actor is in a
                    // ParentedToObjectPosture; otherwise no transition is pushed.
                    if (posComp != null && posComp.CurrentPosture is ParentedToObjectPosture)
                    {
                        TryPushAsContinuation(posComp.CurrentPosture.GetTransitionToStanding());
                    }
                }
            }

            void OnSleepLoop(float minutesDelta)
            {
                var energyMotive = mActorMotiveComponent.GetMotiveData(Motive.ENERGY);
                energyMotive.ChangeValue(mEnergyGainPerMinute * minutesDelta);
                // Once energy reaches its maximum, a SUCCESS exit reason is added, which can end
                // the sleep before the time cap.
                if (energyMotive.Value >= energyMotive.MaxValueWithOverride)
                {
                    AddExitReason(ExitReason.SUCCESS);
                }
            }
        }
    }
}
