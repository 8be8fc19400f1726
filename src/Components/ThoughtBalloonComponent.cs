/*
 * Cycles a character's thought balloon over game time. When a window ends it either hides the
 * balloon shown or picks a new one at random from the character's buffs. OnUpdate alternates
 * display windows and cooldown windows, and each window gets a random extra delay.
 * ChooseNextBalloon adds each buff with a positive ThoughtBalloonWeight and an iconless "none"
 * option. A "none" pick leaves the balloon hidden for another cooldown.
 */
using System;
using Assets.Scripts.Components.Buff;
using Assets.Scripts.Components.Headlines;
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class ThoughtBalloonComponent : HeadlineComponent
    {
        public SpriteRenderer IconRenderer;
        public SpriteRenderer BackgroundRenderer;
        public int BalloonDisplayMinutes;
        public int DisplayCooldownMinutes;
        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so the extra delay runs from 0
        /// to TickVariance - 1 ticks.
        /// </summary>
        public int TickVariance = 5000;
        public float ThoughtBalloonNoneWeight = 100;
        /// <summary>
        /// These defaults are replaced in Start from the minute settings.
        /// </summary>
        private long mBalloonDisplayTicks = 1000;
        private long mDisplayCooldownTicks = 1000;

        /// <summary>
        /// Starting at 0 makes the first update with any elapsed game time change the balloon right
        /// away.
        /// </summary>
        private long mNextChangeBalloonTime = 0;

        /// <summary>
        /// Chooser for the buff thought balloons
        /// </summary>
        private WeightedRandomSelector mThoughtBalloonChooser = new WeightedRandomSelector();

        private BuffComponent mBuffComponent;

        void Start()
        {
            SetVisible(false);

            // The minute settings are converted with kMillisecondsPerMinute into the same units as
            // GameTicksElapsed.
            mBalloonDisplayTicks = BalloonDisplayMinutes * TimeConstants.kMillisecondsPerMinute;
            mDisplayCooldownTicks = DisplayCooldownMinutes * TimeConstants.kMillisecondsPerMinute;

            // Buffs are read from the parent object that owns the headline. If it has none, only
            // the "none" option can be picked.
            mBuffComponent = transform.parent.GetComponent<BuffComponent>();
        }

        protected override void OnUpdate()
        {
            long currentTime = Services.DateTime.GameTicksElapsed;
            if (currentTime > mNextChangeBalloonTime)
            {
                if (IsVisible)
                {
                    SetVisible(false);
                }
                else
                {
                    ChooseNextBalloon();
                }

                // The window is picked after the change above: a balloon just shown gets the
                // display time, while a hidden one, including after a "none" pick, gets the
                // cooldown.
                mNextChangeBalloonTime = currentTime + (this.IsVisible ? mBalloonDisplayTicks : mDisplayCooldownTicks) + UnityEngine.Random.Range(0, TickVariance);
            }
        }

        private void ChooseNextBalloon()
        {
            // Options are rebuilt on every pick, so buffs that were removed drop out and new ones
            // take part.
            mThoughtBalloonChooser.Clear();
            if (mBuffComponent != null)
            {
                foreach (BuffInstance buff in mBuffComponent.Buffs)
                {
                    if (buff.Definition.ThoughtBalloonWeight > 0)
                    {
                        ThoughtBalloonDefinition def = new ThoughtBalloonDefinition();
                        def.Icon = buff.Definition.Icon;
                        // Negative and positive buffs get their tuned colors; any other alignment
                        // gets the neutral color.
                        switch (buff.Definition.Alignment)
                        {
                            case BuffDefinition.BuffAlignment.NEGATIVE:
                                def.BackgroundColor = GlobalGameData.Tuning.NegativeColor;
                                break;
                            case BuffDefinition.BuffAlignment.POSITIVE:
                                def.BackgroundColor = GlobalGameData.Tuning.PositiveColor;
                                break;
                            default:
                                def.BackgroundColor = GlobalGameData.Tuning.NeutralColor;
                                break;
                        }

                        mThoughtBalloonChooser.AddWeightedOption(def, buff.Definition.ThoughtBalloonWeight);
                    }
                }
            }
            // The "none" option has a null Icon, so picking it leaves the balloon hidden.
            mThoughtBalloonChooser.AddWeightedOption(new ThoughtBalloonDefinition(), ThoughtBalloonNoneWeight);

            object result = mThoughtBalloonChooser.ChooseWeightedRandom();
            if (result != null)
            {
                ThoughtBalloonDefinition definition = result as ThoughtBalloonDefinition;

                // A definition with no icon, from the "none" option or from a buff without an
                // icon, never shows.
                if (definition != null &&
                definition.Icon != null)
                {
                    IconRenderer.sprite = definition.Icon;
                    BackgroundRenderer.color = definition.BackgroundColor;
                    SetVisible(true);
                }
            }
        }

        /// <summary>
        /// The icon and background color for one candidate balloon, built fresh from a buff on each
        /// pick.
        /// </summary>
        private class ThoughtBalloonDefinition
        {
            public Sprite Icon;
            public Color BackgroundColor;
        }
    }
}
