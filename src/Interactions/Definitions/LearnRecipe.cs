/*
 * Holds an actor in a waiting interaction while its current profession is learning a recipe, and
 * credits the game time that passes to that learning. Run caches the profession and statistic
 * components and a start tick, then hands RecipeLearnedOrCancelled to WaitUntil. WaitUntil polls
 * it each frame, so the same predicate both adds learning time in batches and decides when to
 * stop.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using Assets.Scripts.Service;
    using Assets.Scripts.Service.DateTime;
    using System.Collections;
    using UnityEngine;

    public class LearnRecipe : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new LearnRecipeInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            // Not tryign to learn saved recipe? Test fails. This will cause autonomous 
            // behavior to end state posture and revert back to standard.
            var profComp = actor.GetComponent<ProfessionComponent>();
            return profComp != null && profComp.CurrentProfession.IsLearningARecipe();
        }

        private class LearnRecipeInteraction : Interaction
        {
            private ProfessionComponent mProfessionComponent;
            private StatisticComponent mStatComp;
            /// <summary>
            /// Game tick at which learning time was last credited; it is reset after each batch is
            /// credited.
            /// </summary>
            private long mLearnMinutesStartTicks;

            private bool RecipeLearnedOrCancelled()
            {
                var now = Services.DateTime.GameTicksElapsed;
                var delta = now - mLearnMinutesStartTicks;
                // Time is credited only after more than one game minute's worth of ticks has built
                // up. The whole delta is then converted and the start tick moves to now, so no
                // elapsed time is lost between batches.
                if (delta > TimeConstants.kMillisecondsPerMinute)
                {
                    // Game time to game real minutes
                    var realMinutes = delta * TimeConstants.kMinutesPerMillisecond;
                    var intellect = mStatComp.GetStatValue(StatisticComponent.StatType.INTELLECT);
                    // Intellect becomes a factor that falls as intellect rises: intellect 30 gives
                    // 0.7, and intellect 100 gives 0.
                    var intFactor = (100f - intellect) / 100f;
                    mProfessionComponent.CurrentProfession.AddRecipeLearningTime(realMinutes, intFactor);
                    mLearnMinutesStartTicks = now;
                }

                // Waiting ends when the interaction gets any exit reason or the profession is no
                // longer learning a recipe.
                return HasAnyExitReason ||
                       !mProfessionComponent.CurrentProfession.IsLearningARecipe();
            }

            public override IEnumerator Run()
            {
                mProfessionComponent = Actor.GetComponent<ProfessionComponent>();
                mStatComp = Actor.GetComponent<StatisticComponent>();
                mLearnMinutesStartTicks = Services.DateTime.GameTicksElapsed;

                yield return new WaitUntil(RecipeLearnedOrCancelled);
            }
        }
    }
}
