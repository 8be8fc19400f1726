/*
 * Runs a character's death. It first splits experience among the fighters opposing the dead actor
 * and zooms the camera if the actor is the main character. It then removes the actor from combat,
 * plays the death pose and loops for the tuned lying time. After that it drops loot, adjusts town
 * popularity and, for the main character, triggers game over; the actor is destroyed last. Test
 * always passes, so the interaction's availability depends entirely on whoever queues it.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service;
using UnityEngine;
using System.Collections.Generic;
using static Assets.Scripts.Service.FactionManager;

namespace Assets.Scripts.Interactions.Definitions
{
    public class Die : InteractionDefinition
    {
        /// <summary>
        /// Duration given to DoLoop while the body lies on the floor before loot and removal.
        /// </summary>
        public int LieOnFloorMinutes = 15;
        /// <summary>
        /// Popularity change applied when the dead actor belongs to the player's faction.
        /// </summary>
        public float TownPopularityChange = -10f;

        private class DieInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                LootComponent lootComponent = Actor.GetComponent<LootComponent>();

                // is it players character?
                bool isMainCharacter = false;
                CharacterDescriptionComponent characterDescription = Actor.GetComponent<CharacterDescriptionComponent>();
                if (characterDescription != null)
                {
                    isMainCharacter = characterDescription.IsMainCharacter();
                }

                // Set only inside the experience branch below, so the loot popularity bonus needs
                // a LootComponent whose ExperienceGains is non-null.
                bool isPlayerFactionInCombat = false;

                // share exp between non-friendly combat members who are able to fight
                FactionType actorFaction = Services.Factions.GetFaction(Actor);
                if (lootComponent != null && lootComponent.ExperienceGains != null)
                {
                    int combatSituation = Services.Combat.GetCombatSituation(Actor);
                    var combatMembers = Services.Combat.GetCombatSituationMembers(combatSituation);
                    if (combatMembers != null)
                    {
                        List<ProfessionComponent> professionalCombatMembers = new List<ProfessionComponent>();
                        foreach (GameObject combatMember in combatMembers)
                        {
                            FactionType combatMemberFaction = Services.Factions.GetFaction(combatMember);
                            FactionReaction reaction = Services.Factions.GetFactionReaction(combatMember, Actor);
                            // Every non-friendly member of the actor's combat situation counts
                            // toward the player-faction flag, but only those whose profession can
                            // Fight receive experience.
                            if(reaction != FactionReaction.FRIENDLY)
                            {
                                if(combatMemberFaction == Services.Factions.PlayerFactionType)
                                {
                                    isPlayerFactionInCombat = true;
                                }

                                ProfessionComponent combatMemberProfession = combatMember.GetComponent<ProfessionComponent>();
                                if(combatMemberProfession.CurrentProfession.CanPerformActivity(ProfessionActivity.Fight))
                                {
                                    professionalCombatMembers.Add(combatMemberProfession);
                                }
                            }
                        }

                        if (professionalCombatMembers.Count > 0)
                        {
                            // Each extra fighter adds a 10% bonus; for example, with 3 fighters
                            // and a gain of 90, the multiplier is 1 + 2 × 0.1 = 1.2 and the share
                            // is 90 / 3 = 30.
                            float expMult = (professionalCombatMembers.Count - 1) * 0.1f + 1f;
                            float expReward = lootComponent.GetExperienceGain(ProfessionType.None) / professionalCombatMembers.Count;
                            // Continuing the example, each fighter receives round(30 × 1.2) = 36;
                            // a single fighter gets the whole gain with a multiplier of 1.
                            int expTotal = Mathf.RoundToInt(expReward * expMult);
                            foreach (var professionalCombatMember in professionalCombatMembers)
                            {
                                professionalCombatMember.GainExperience(expTotal);
                            }
                        }
                    }
                }

                // if main character, enabled focus mode on dead char
                if (isMainCharacter)
                {
                    Services.UI.RequestCameraZoomToTarget(Actor);
                }

                // The actor leaves combat before the death pose and wait, so the combat service no
                // longer lists it during that time.
                Services.Combat.RemoveFromCombat(Actor);

                Die definition = this.InteractionDefinition as Die;

                // play death animation before removing component
                SetAnimBool("Death_b", true);
                yield return DoLoop(definition.LieOnFloorMinutes, ExitReason.SUCCESS);

                if (lootComponent != null)
                {
                    // Loot is spawned at the body's position after the lying time.
                    lootComponent.RollAndInstantiateLoot(Actor.transform.position, 1f);

                    // If any non-friendly participant was in the player's faction, the town gains
                    // the loot's popularity value.
                    if (isPlayerFactionInCombat)
                    {
                        Services.Town.ChangePopularity(lootComponent.PoplarityGain);
                    }
                }

                if (actorFaction == Services.Factions.PlayerFactionType)
                {
                    Services.Town.ChangePopularity(definition.TownPopularityChange);
                }

                // game over if it is the player
                if (isMainCharacter)
                {
                    // characterDescription cannot be null here, because isMainCharacter is set
                    // only when the component exists.
                    Services.UI.TriggerGameOver($"{characterDescription.FullName} has died.");
                }

                // The actor object is destroyed as the last step, after game over has been
                // requested for the main character.
                Utils.DestroyObjectSafe(Actor);
            }
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new DieInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }
    }
}
