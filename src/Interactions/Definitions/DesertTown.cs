/*
 * Makes a deeply unhappy, non-main character leave town. Test allows it only when the actor's MOOD
 * stat is -100 or lower and the actor is not the main character. Run forces the interaction's
 * priority, runs the actor to the town's entrance/exit point and loops for the tuned number of
 * minutes. It then applies the popularity change when the actor belongs to the player's faction,
 * and finally destroys the actor.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using UnityEngine;
using static Assets.Scripts.Service.FactionManager;

namespace Assets.Scripts.Interactions.Definitions
{
    public class DesertTown : InteractionDefinition
    {
        /// <summary>
        /// Duration passed to DoLoop after the actor reaches the exit point.
        /// </summary>
        public int WaitMinutesTimeBeforeDespawn = 10;
        /// <summary>
        /// Added to town popularity only when the deserter is in the player's faction; the default
        /// of -10 lowers it.
        /// </summary>
        public float TownPopularityChange = -10f;

        private class DesertTownInteraction : Interaction 
        {
            public override IEnumerator Run()
            {
                // Priority is raised to FORCED before routing starts.
                Data.Priority = InteractionPriority.FORCED;
                RequestWalkStyle(RoutingComponent.WalkStyle.Run);
                yield return RouteToLocation(Services.Town.EntranceExitPoint.position);

                DesertTown definition = this.InteractionDefinition as DesertTown;
                yield return DoLoop(definition.WaitMinutesTimeBeforeDespawn, ExitReason.SUCCESS);

                // change town popularity
                FactionType actorFaction = Services.Factions.GetFaction(Actor);
                // Actors of other factions leave without changing town popularity.
                if (actorFaction == Services.Factions.PlayerFactionType)
                {
                    Services.Town.ChangePopularity(definition.TownPopularityChange);
                }

                // The actor object is destroyed as the last step, so nothing after this line may
                // use Actor.
                Utils.DestroyObjectSafe(Actor);
            }
        }

        protected override Interaction CreateInteractionInstance() {
            return new DesertTownInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous) {
            StatisticComponent component = actor.GetComponent<StatisticComponent>();
            if (component == null) {
                return false;
            }

            // Any mood above -100 blocks desertion, so only -100 or lower passes; actors without a
            // StatisticComponent never qualify.
            if (component.GetStatValue(StatisticComponent.StatType.MOOD) > -100) {
                return false;
            }

            CharacterDescriptionComponent characterComponent = actor.GetComponent<CharacterDescriptionComponent>();
            // Actors without a CharacterDescriptionComponent are treated as non-main and may
            // desert.
            if(characterComponent != null && characterComponent.IsMainCharacter()) {
                return false;
            }

            return true;
        }
    }
}
