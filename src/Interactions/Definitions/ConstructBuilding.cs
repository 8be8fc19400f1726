/*
 * Sends a builder to a building's construction slots and repeats a work animation, adding progress
 * after each one until the building is finished or the interaction is told to exit. Test is the
 * gate: it needs a building that can be constructed, is not yet complete, and an actor whose
 * profession allows building.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class ConstructBuilding : InteractionDefinition
    {
        private class ConstructBuildingInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                BuildingComponent building = Target.GetComponent<BuildingComponent>();
                if (building.ConstructionRoutingSlots == null || building.ConstructionRoutingSlots.Length <= 0)
                {
                    Debug.LogError($"Building {Target} Has no routing slots tuned.");
                }
                // Routing must succeed before any work is done; a failed route leaves an exit
                // reason, which the check below turns into an early stop.
                yield return RouteToSlot(Target, building.ConstructionRoutingSlots);

                if (HasAnyExitReason)
                {
                    yield break;
                }

                // Progress is added only after each animation finishes, so one more full loop
                // always plays between the last check and completion.
                while (!HasAnyExitReason && !building.IsBuildingComplete())
                {
                    yield return PlayAnimation("ChopTree");

                    // Speed grows linearly with intellect: with INTELLECT 5 and a tuning of 0.1
                    // per point, speed is 1 + 5 × 0.1 = 1.5.
                    float constructionSpeed = 1f + mActorStatComponent.GetStatValue(StatisticComponent.StatType.INTELLECT) * GlobalGameData.Tuning.ConstructionSpeedIncreasePerIntellectPoint;

                    // Continuing the example, a ProgressPerConstructLoop of 10 adds 10 × 1.5 = 15
                    // progress per animation loop.
                    building.IncrementProgress(building.ProgressPerConstructLoop * constructionSpeed);
                }
            }
        }

        public ConstructBuilding()
        {
        }

        public override Sprite GetIcon(InteractionData data)
        {
            return GlobalGameData.Tuning.InteractionIconBuild;
        }

        /// <summary>
        /// Rejects targets without a BuildingComponent, buildings flagged as not constructible and
        /// finished buildings, then defers to the actor's profession for the Build activity.
        /// </summary>
        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            BuildingComponent building = target.GetComponent<BuildingComponent>();
            if (building == null)
            {
                return false;
            }

            if (!building.CanBeConstructed)
            {
                return false;
            }

            if (building.IsBuildingComplete())
            {
                return false;
            }

            return CanPerformActivity(actor, ProfessionActivity.Build);
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new ConstructBuildingInteraction();
        }
    }
}
