/*
 * Lets an idle fighter join the nearest fellow faction member who is in combat. Test is run on the
 * actor itself and asks the combat and faction services for a same-faction combatant within
 * MaxDistanceForDefense. Run then searches the same combat list with no distance limit, takes the
 * closest same-faction member other than the actor, and pushes the tuned Continuation interaction
 * with that member as its target. Nothing is done if no such member exists. Because Test already
 * required a member inside the range, the closest one was inside it at test time too.
 */
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service;
using static Assets.Scripts.Service.FactionManager;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class DefendTown : InteractionDefinition
    {
        /// <summary>
        /// Interaction pushed by Run, with the chosen combatant as its target.
        /// </summary>
        public InteractionDefinition Continuation;
        /// <summary>
        /// Distance limit used only by Test, compared with a strict less-than.
        /// </summary>
        public float MaxDistanceForDefense = 100;
        public float DefendStopDistance = 5;

        private class DefendTownInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                DefendTown definition = this.InteractionDefinition as DefendTown;
                // Returns null when no other same-faction member is in combat; the continuation is
                // then skipped and Run ends without effect.
                GameObject closestFactionMemberInCombat = definition.GetClosestFactionMemberInCombat(Actor);

                if (closestFactionMemberInCombat != null)
                {
                    TryPushAsContinuation(definition.Continuation, closestFactionMemberInCombat);
                }

                yield break;
            }
        }

        public DefendTown()
        {

        }

        /// <summary>
        /// Returns true on the first same-faction combatant found strictly closer than distance, so
        /// it reports presence, not the nearest one. The actor itself is not excluded here, but
        /// Test calls this only after confirming the actor is not in combat, so the actor cannot
        /// match.
        /// </summary>
        public bool IsSameFactionMemberInCombat(GameObject actor, float distance)
        {
            FactionManager.FactionType faction = Services.Factions.GetFaction(actor);
            Vector3 currentPos = actor.transform.position;
            foreach (var memberId in Services.Combat.GetMembersInCombat())
            {
                if (Services.Factions.GetFaction(memberId) == faction)
                {
                    GameObject memberInCombat = Services.CharacterManager.GetCharacter(memberId);
                    // Characters the character manager cannot resolve come back null and are
                    // skipped.
                    if (memberInCombat != null && Vector3.Distance(currentPos, memberInCombat.transform.position) < distance)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan for the minimum distance. It starts at float.MaxValue so the first valid
        /// member always wins, and it skips the actor by comparing object ids. Returns null when no
        /// candidate is found.
        /// </summary>
        public GameObject GetClosestFactionMemberInCombat(GameObject actor)
        {
            long actorId = Utils.GetObjectId(actor);
            FactionManager.FactionType faction = Services.Factions.GetFaction(actorId);

            float closestDistance = float.MaxValue;
            GameObject result = null;

            foreach (var memberId in Services.Combat.GetMembersInCombat())
            {
                // The actor's own id is excluded so an actor already in combat never picks itself.
                if (actorId != memberId && Services.Factions.GetFaction(memberId) == faction)
                {
                    GameObject memberInCombat = Services.CharacterManager.GetCharacter(memberId);
                    if (memberInCombat != null)
                    {
                        float distance = Vector3.Distance(actor.transform.position, memberInCombat.transform.position);
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            result = memberInCombat;
                        }
                    }
                }
            }
            return result;
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            // Self only (based on object definition)
            if (actor != target)
            {
                return false;
            }

            // Only actors whose profession allows the Fight activity may defend.
            if (!CanPerformActivity(actor, Components.Professions.ProfessionActivity.Fight))
            {
                return false;
            }

            // An actor already fighting is not offered this interaction.
            if (Services.Combat.IsInCombat(actor))
            {
                return false;
            }

            if (!IsSameFactionMemberInCombat(actor, MaxDistanceForDefense))
            {
                return false;
            }

            return true;
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new DefendTownInteraction();
        }
    }
}
