// Combat, factions and death.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets;
using Example;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Game.Tests.TestGame;
using FactionType = Assets.Scripts.Service.FactionManager.FactionType;
using Reaction = Assets.Scripts.Service.FactionManager.FactionReaction;
using StatType = Assets.Scripts.Components.StatisticComponent.StatType;

namespace Game.Tests
{
    /// <summary>
    /// Plays fights in a running level between the squire, Ada and the level's bandit, checking the
    /// combat manager's situations, faction reactions, attack rolls, deaths, and the interactions
    /// that chase, besiege or lead home. Helpers find characters, read health and experience, and
    /// force statistics with SET modifiers. Orders are given either the way the player gives them,
    /// through selection, right-click and the radial menu, or by queuing an interaction instance
    /// directly. Most tests step the game until a condition holds within a step limit, then check
    /// health, experience, popularity or combat membership.
    /// </summary>
    public class CombatTests
    {
        /// <summary>
        /// Centre of the bandit's leash; the factions test places the squire relative to it.
        /// </summary>
        static readonly Vector3 kLeashCenter = new Vector3(30f, 0f, 25f);

        /// <summary>
        /// First throws if no character has the given profession.
        /// </summary>
        static GameObject Character(ProfessionType type) => FindAll<ProfessionComponent>().First(p => p.CurrentProfessionType == type).gameObject;
        static GameObject Squire() => Character(ProfessionType.Squire);
        static GameObject Bandit() => GameDriver.Find("Bandit");
        static float Health(GameObject go) => go.GetComponent<MotiveComponent>().GetMotiveData(Motive.HEALTH).Value;
        static Interaction Current(GameObject go) => go.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction;
        /// <summary>
        /// The first definition of type T that the provider offers; throws if it offers none.
        /// </summary>
        static T Offered<T>(GameObject provider) => provider.GetComponent<InteractionProviderComponent>().Interactions.OfType<T>().First();
        static float Xp(GameObject go) => go.GetComponent<ProfessionComponent>().CurrentExperience;
        static bool InCombat(GameObject go) => Services.Combat.IsInCombat(go);
        static void Queue(GameObject actor, Interaction interaction) => actor.GetComponent<InteractionQueueComponent>().Add(interaction);

        static void SetStat(GameObject go, StatType type, float value)
        {
            var stats = go.GetComponent<StatisticComponent>();
            // The modifier is filled in before ApplyModifiers runs, so the stat is recomputed with
            // the SET value.
            var modifier = stats.CreateModifierNoApply(type);
            modifier.ModType = Assets.Scripts.Components.Stats.StatModifier.ModificationType.SET;
            modifier.ModifierValue = value;
            stats.ApplyModifiers();
        }

        /// <summary>The player's order: select the actor, right-click the target and, when the radial menu opens, click the item of T.</summary>
        static void Order<T>(GameDriver game, GameObject actor, string target, GameObject ally = null) where T : InteractionDefinition
        {
            game.Execute("point " + GameDriver.DisplayName(actor));
            game.Execute("click");
            if (ally != null)
            {
                game.Wait(0.5f); // no double click
                game.Execute("point " + GameDriver.DisplayName(ally));
                // A Shift-click adds the ally to the selection, so the right-click below orders
                // both characters.
                game.Execute("hold Shift");
                game.Execute("click");
                game.Execute("release Shift");
            }
            game.Execute("point " + target);
            game.Execute("rclick");
            // The menu item keeps its definition in the private field mDefData, which is read by
            // reflection to find which item offers T.
            FieldInfo defData = typeof(InteractionMenuItem).GetField("mDefData", BindingFlags.NonPublic | BindingFlags.Instance);
            List<Transform> items = FindAll<Transform>().Where(t => t.name == "InteractionMenuItem(Clone)").ToList();
            // When no menu item exists, the right-click alone stands as the order.
            if (items.Count > 0)
            {
                // FindIndex gives -1 when T is absent, so n becomes 0 and the assert fails.
                // Otherwise n is the 1-based suffix the driver expects: an item at index 2 is
                // clicked as "#3".
                int n = items.FindIndex(t => ((InteractionDefData)defData.GetValue(t.GetComponent<InteractionMenuItem>())).Def is T) + 1;
                Assert.True(n > 0, typeof(T).Name + " is not offered");
                game.Execute("point InteractionMenuItem(Clone)#" + n);
                game.Execute("click");
            }
        }

        [Fact]
        public void Attack_EachSwingLandsOneHitAndTheDefenderFacesAndRetaliates()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit();
            // Puts the squire near the bandit, so the attack starts without a long walk.
            squire.transform.position = new Vector3(24f, 0f, 19f);
            // No dodges, no criticals: a swing takes the squire's strength less the bandit's armour.
            SetStat(squire, StatType.DEXTERITY, 0);
            SetStat(bandit, StatType.DEXTERITY, 0);
            // The expected damage of one swing once dodges and criticals are ruled out.
            float hit = squire.GetComponent<StatisticComponent>().GetStatValue(StatType.STRENGTH) - bandit.GetComponent<StatisticComponent>().GetStatValue(StatType.ARMOR);
            float squireHealth = Health(squire);

            Order<CombatInteractionA>(game, squire, "Bandit");
            Interaction ordered = null;
            var drops = new List<float>();
            bool defended = false, raised = false;
            float last = Health(bandit);
            StepUntil(game, () =>
            {
                // Holds if the bandit was seen defending at any step.
                defended |= Current(bandit) is CombatInteractionB.CombatInteractionBInteraction;
                // The player's attack, raised from USER_DIRECTED once the squire closes in.
                ordered ??= Current(squire) as CombatInteractionA.CombatInteractionAInteraction;
                raised |= ordered?.Priority == Interaction.InteractionPriority.COMBAT;
                // Between the swings its health may tick up while no attack of either side is under way.
                if (Health(bandit) < last)
                {
                    // Only falls in health are recorded, so regeneration between swings does not
                    // add a drop.
                    drops.Add(last - Health(bandit));
                }
                last = Health(bandit);
                // Stops after two hits, within 300 steps.
                return drops.Count == 2;
            }, 300);

            Assert.Equal(new[] { hit, hit }, drops);
            Assert.True(defended);
            Assert.True(raised);
            Assert.True(Health(squire) < squireHealth);
            // After the exchange the squire stands more than 1.5 units from the bandit.
            Assert.True(Vector3.Distance(squire.transform.position, bandit.transform.position) > 1.5f);
            // Both fighters share one combat situation, with a nonzero id.
            int situation = Services.Combat.GetCombatSituation(squire);
            Assert.NotEqual(0, situation);
            Assert.Equal(situation, Services.Combat.GetCombatSituation(bandit));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Die_AKilledBanditSharesExperienceDropsLootAndRaisesPopularity()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit();
            squire.transform.position = new Vector3(24f, 0f, 19f);
            // A strength of 100 makes sure the squire's attack kills the bandit.
            SetStat(squire, StatType.STRENGTH, 100);
            SetStat(bandit, StatType.DEXTERITY, 0);
            float popularity = Services.Town.Popularity;

            Order<CombatInteractionA>(game, squire, "Bandit");
            Vector3 fell = Vector3.zero;
            // fell keeps the bandit's last position while it lives. The condition needs a recorded
            // position and a bandit that compares equal to null, which is Unity's test for a
            // destroyed object.
            StepUntil(game, () => (fell = bandit != null ? bandit.transform.position : fell) != Vector3.zero && bandit == null, 300);

            // The killer is given 50 experience.
            Assert.Equal(50f, Xp(squire));
            GameObject gold = GameDriver.Find("Gold(Clone)");
            // The gold drop lies within 1 unit of where the bandit fell.
            Assert.True(gold != null && Vector3.Distance(gold.transform.position, fell) <= 1f);
            Assert.Equal(popularity + 5f, Services.Town.Popularity);
            Assert.False(InCombat(squire));
            // The bandit was the only FOREST_NEUTRAL member, since the factions test counts 1, so
            // its death leaves none.
            Assert.Equal(0, Services.Factions.GetFactionMemberCount(FactionType.FOREST_NEUTRAL));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Die_FightersWhoseAttackWasCutShortByADeathStillShareTheExperience()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit();
            squire.transform.position = new Vector3(14f, 0f, 25f);
            // Both fights are started directly, without an order, so each character is in the
            // bandit's situation before any attack runs.
            Services.Combat.GetOrStartCombatSituation(squire, bandit);
            // Ada is in the fight too, but cannot fight: she gets no share.
            GameObject ada = GameDriver.Find("Ada");
            Services.Combat.GetOrStartCombatSituation(ada, bandit);
            // Both are still closing in when the bandit dies: one attack loses its target, the other its actor.
            var attack = Offered<CombatInteractionA>(bandit);
            // The squire's attack is user-directed and the bandit's is COMBAT. Two steps start
            // both, so both are still under way when the bandit dies.
            Queue(squire, attack.CreateAndSetupInstance(new InteractionData(squire, bandit, Interaction.InteractionPriority.USER_DIRECTED)));
            Queue(bandit, attack.CreateAndSetupInstance(new InteractionData(bandit, squire, Interaction.InteractionPriority.COMBAT)));
            game.Step(2);

            // The Change Motive menu kills the bandit within 50 steps. The squire still gets 50
            // experience, and Ada gets 0.
            game.Execute("menu Bandit Change Motive");
            StepUntil(game, () => bandit == null, 50);
            Assert.Equal(50f, Xp(squire));
            Assert.Equal(0f, Xp(ada));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void DefendTown_AnIdleFighterGoesToAnAllyInCombat()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), villager = Character(ProfessionType.Villager), bandit = Bandit();
            DefendTown defend = Offered<DefendTown>(squire);
            // DefendTown does not apply to the squire while no ally is in combat.
            Assert.False(defend.Test(squire, squire, true));

            Services.Combat.GetOrStartCombatSituation(villager, bandit);
            // A character already in combat does not defend itself through DefendTown. The idle
            // squire instead chases the villager within 600 steps.
            Assert.False(defend.Test(villager, villager, true));
            StepUntil(game, () => Current(squire) is Interaction chase && chase.InteractionDefinition is ChaseCharacter && chase.Target == villager, 600);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Siege_TheSquireStrikesTheBanditCampOnceAndDestroysIt()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), camp = GameDriver.Find("Bandit camp");
            // Places the squire close to the camp.
            squire.transform.position = new Vector3(40f, 0f, 36f);

            Order<SeigeObject>(game, squire, "Bandit camp");
            // The siege is the squire's current interaction right after the order, and the camp is
            // destroyed within 300 steps.
            Assert.IsType<SeigeObject>(Current(squire).InteractionDefinition);
            StepUntil(game, () => camp == null, 300);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Follow_TheChaseEndsOnTheRingAroundTheTarget()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit();
            squire.transform.position = new Vector3(14f, 0f, 25f);

            Order<ChaseCharacter>(game, squire, "Bandit");
            // Past the first re-check the chase heads for a spot on the ring, not into the target.
            game.Step(5);
            Assert.IsType<ChaseCharacter>(Current(squire).InteractionDefinition);
            Assert.InRange(Vector3.Distance(squire.GetComponent<NavMeshAgent>().destination, bandit.transform.position), 0.9f, 5.1f);
            StepUntil(game, () => Current(squire) == null || !(Current(squire).InteractionDefinition is ChaseCharacter), 300);
            // When the chase ends, the squire stands on that same ring around the bandit.
            Assert.InRange(Vector3.Distance(squire.transform.position, bandit.transform.position), 0.9f, 5.1f);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void ReturnToLeash_AStrayBanditWalksBackToItsSpawn()
        {
            using GameDriver game = Level();
            GameObject bandit = Bandit();
            ReturnToLeashArea returnHome = Offered<ReturnToLeashArea>(bandit);
            // Inside its leash the bandit does not go home, and the squire, which is not leashed
            // to this area, is never offered it.
            Assert.False(returnHome.Test(bandit, bandit, true));
            Assert.False(returnHome.Test(Squire(), Squire(), true));

            // Out of its leash, where the squire, out of its reach, keeps the fog off it.
            Quiet(bandit);
            Squire().transform.position = new Vector3(58f, 0f, 25f);
            // The bandit is placed at x 55, outside its leash.
            bandit.transform.position = new Vector3(55f, 0f, 25f);
            StepUntil(game, () => Current(bandit)?.InteractionDefinition == returnHome, 300);
            // It walks back towards its spawn point, into the leash.
            StepUntil(game, () => bandit.GetComponent<LeashComponent>().IsWithinLeash(), 300);
            // It stops just inside the leash, between x 49 and 50.5, rather than walking all the
            // way to the leash centre at x 30.
            Assert.InRange(bandit.transform.position.x, 49f, 50.5f);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void CombatSituation_EndsWhenTheBanditCallsOffTheChase()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit();
            squire.transform.position = new Vector3(24f, 0f, 19f);
            Order<CombatInteractionA>(game, squire, "Bandit");
            StepUntil(game, () => InCombat(squire), 300);

            // The squire runs home; the bandit gives up at the edge of its leash.
            game.Execute("point -5 -5");
            game.Execute("rclick");
            StepUntil(game, () => !InCombat(bandit), 200);
            Assert.False(InCombat(squire));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void CombatSituation_TwoAlliesLeaveTheFightWhenTheEnemyDiesOrTheFightBreaksOff()
        {
            // A fresh level for each case: the bandit either killed or left behind.
            foreach (bool killed in new[] { true, false })
            {
                using GameDriver game = Level();
                GameObject squire = Squire(), ada = GameDriver.Find("Ada"), bandit = Bandit();
                // The bandit starts no fight of its own: it only defends and replies.
                Quiet();
                // With autonomy off, the bandit starts no action of its own.
                bandit.GetComponent<AutonomyComponent>().enabled = false;
                squire.transform.position = new Vector3(24f, 0f, 19f);
                ada.transform.position = new Vector3(21f, 0f, 22f);
                // Hurt, so that their health has room to regenerate, and armoured, so that the bandit's replies do not wear them down.
                foreach (GameObject ally in new[] { squire, ada })
                {
                    MotiveIntensityPair health = ally.GetComponent<MotiveComponent>().GetMotiveData(Motive.HEALTH);
                    // Halving health leaves room for regeneration to show afterwards.
                    health.ChangeValue(-health.MaxValueWithOverride / 2f);
                    SetStat(ally, StatType.ARMOR, 100);
                }

                // The host's own frame, so that no one walks out from under the pointer between the clicks.
                game.FrameTime = 1f / 50f;
                Order<CombatInteractionA>(game, squire, "Bandit", ada);
                game.FrameTime = 0.1f;
                // Each has been in the fight with the bandit.
                var joined = new HashSet<GameObject>();
                StepUntil(game, () =>
                {
                    int fight = Services.Combat.GetCombatSituation(bandit);
                    // Each ally is added once it is seen in the same nonzero situation as the
                    // bandit; the wait ends when both have been seen.
                    joined.UnionWith(new[] { squire, ada }.Where(ally => fight != 0 && Services.Combat.GetCombatSituation(ally) == fight));
                    return joined.Count == 2;
                }, 300);
                if (killed)
                {
                    game.Execute("menu Bandit Change Motive");
                }
                else
                {
                    // Both run home.
                    game.Execute("point -5 -5");
                    game.Execute("rclick");
                }
                // Over once no one is in combat and no attack or defence is left to run (a reply of the bandit's may go on to a death).
                var attack = Offered<CombatInteractionA>(bandit);
                // A destroyed or null character counts as not fighting. Otherwise a character is
                // fighting while it is in combat or still has the bandit's attack or its defence
                // (CombatBDefinition) queued.
                System.Func<GameObject, bool> fighting = go => go != null && (InCombat(go) || go.GetComponent<InteractionQueueComponent>() is var queue && (queue.HasInteraction(attack) || queue.HasInteraction(attack.CombatBDefinition)));
                StepUntil(game, () => !fighting(squire) && !fighting(ada) && !fighting(bandit) && (!killed || bandit == null), 1500);
                float[] before = { Health(squire), Health(ada) };
                game.Wait(10f);
                // Ten seconds after the fight, both allies have more health than before, so
                // regeneration resumes once combat ends.
                Assert.True(Health(squire) > before[0] && Health(ada) > before[1]);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void AttackRolls_DodgeCriticalArmourAndWeakHits()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit();
            var attack = Offered<CombatInteractionA>(bandit);
            bandit.GetComponent<AutonomyComponent>().enabled = false;
            // The squire stands close to the bandit, whose autonomy is off, so each swing gets no
            // reply.
            squire.transform.position = new Vector3(27f, 0f, 25f);
            SetStat(squire, StatType.STRENGTH, 6);

            // One attack by the squire, no reply: the bandit's health change.
            System.Func<float> swing = () =>
            {
                float before = Health(bandit);
                // FORCED priority. The swing waits until the interaction has EXITED, within 50
                // steps, and returns how much health the bandit lost.
                Interaction a = attack.CreateAndSetupInstance(new InteractionData(squire, bandit, Interaction.InteractionPriority.FORCED));
                Queue(squire, a);
                StepUntil(game, () => a.State == Interaction.InteractionState.EXITED, 50);
                return before - Health(bandit);
            };
            SetStat(bandit, StatType.DEXTERITY, 100);
            Assert.Equal(0f, swing()); // dodged
            SetStat(bandit, StatType.DEXTERITY, 0);
            SetStat(squire, StatType.DEXTERITY, 100);
            // A critical doubles strength: 2 × 6 = 12.
            Assert.Equal(12f, swing()); // critical
            SetStat(squire, StatType.DEXTERITY, 0);
            SetStat(bandit, StatType.ARMOR, 4);
            // 6 strength less 4 armour gives 2.
            Assert.Equal(2f, swing()); // strength less armour
            SetStat(bandit, StatType.ARMOR, 9);
            // Armour above strength: a weak hit of 0 or 1.
            var weak = new List<float>();
            // Up to 20 swings, stopping as soon as a 1 appears, since a weak hit is either 0 or 1.
            while (weak.Count < 20 && !weak.Contains(1f))
            {
                weak.Add(swing());
            }
            Assert.All(weak, damage => Assert.True(damage == 0f || damage == 1f));
            Assert.Contains(1f, weak);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Factions_ReactionsDecideWhoMayBeAttackedAndMembersAreCounted()
        {
            using GameDriver game = Level();
            GameObject squire = Squire(), bandit = Bandit(), ada = GameDriver.Find("Ada");
            FactionManager factions = Services.Factions;
            var attack = Offered<CombatInteractionA>(bandit);
            // Townsfolk are friendly to each other and neutral to the bandit, while FOREST_HOSTILE
            // is hostile to PLAYER. There are 6 PLAYER members and 1 FOREST_NEUTRAL member.
            Assert.Equal(Reaction.FRIENDLY, factions.GetFactionReaction(squire, ada));
            Assert.Equal(Reaction.NEUTRAL, factions.GetFactionReaction(squire, bandit));
            Assert.Equal(Reaction.HOSTILE, factions.GetFactionReaction(FactionType.FOREST_HOSTILE, FactionType.PLAYER));
            Assert.Equal(new[] { 6, 1 }, new[] { FactionType.PLAYER, FactionType.FOREST_NEUTRAL }.Select(factions.GetFactionMemberCount));
            // The third argument of Test is true for autonomy and false for a player's order,
            // going by the test's own comments. No order may target a friend or the actor itself,
            // but an order may target the neutral bandit.
            Assert.False(attack.Test(squire, ada, false) || attack.Test(squire, squire, false));
            Assert.True(attack.Test(squire, bandit, false));
            squire.transform.position = kLeashCenter + new Vector3(-5f, 0f, 0f);
            game.Step(1); // the fog clears around it
            // Five units from the leash centre, the squire may be attacked by the bandit's
            // autonomy.
            Assert.True(attack.Test(bandit, squire, true));
            // Out of the bandit's leash, the squire may still be attacked by the player's order only.
            squire.transform.position = kLeashCenter + new Vector3(-25f, 0f, 0f);
            Assert.False(attack.Test(bandit, squire, true));
            Assert.True(attack.Test(bandit, squire, false));

            // A hostile bandit: the player may order an attack, autonomy never starts one.
            factions.SetFaction(Utils.GetObjectId(bandit), FactionType.FOREST_HOSTILE);
            // Changing the faction moves the bandit's membership from FOREST_NEUTRAL to
            // FOREST_HOSTILE.
            Assert.Equal(new[] { 0, 1 }, new[] { FactionType.FOREST_NEUTRAL, FactionType.FOREST_HOSTILE }.Select(factions.GetFactionMemberCount));
            squire.transform.position = kLeashCenter;
            Assert.True(attack.Test(squire, bandit, false));
            Assert.False(attack.Test(squire, bandit, true));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void CombatSituations_JoinMergeAndEndWhenNoTwoMembersMayFightEachOther()
        {
            using GameDriver game = Level();
            CombatManager combat = Services.Combat;
            GameObject bandit = Bandit();
            // Four characters other than the bandit, taken from whoever has a character
            // description.
            GameObject[] c = FindAll<CharacterDescriptionComponent>().Select(d => d.gameObject).Where(go => go != bandit).Take(4).ToArray();

            int first = combat.GetOrStartCombatSituation(c[0], bandit);
            Assert.Equal(first, combat.GetOrStartCombatSituation(c[1], bandit));
            Assert.Equal(first, combat.GetOrStartCombatSituation(c[0], c[1]));
            int second = combat.GetOrStartCombatSituation(c[2], c[3]);
            Assert.NotEqual(first, second);
            // c[2] joining c[0] merges the two situations into the second one, which then holds
            // all five.
            Assert.Equal(second, combat.GetOrStartCombatSituation(c[2], c[0]));
            Assert.Equal(5, combat.GetCombatSituationMembers(second).Count());
            Assert.All(c.Append(bandit), member => Assert.Equal(second, combat.GetCombatSituation(member)));

            combat.RemoveFromCombat(c[0]);
            Object.Destroy(c[1]);
            // Two steps let the destroyed member leave the situation, leaving c[2], c[3] and the
            // bandit.
            game.Step(2);
            Assert.Equal(3, combat.GetCombatSituationMembers(second).Count());
            // Only townsfolk are left: friends do not fight each other.
            combat.RemoveFromCombat(bandit);
            // Without the bandit only friends are left, so the situation ends: it has no member
            // list and no one is in combat.
            Assert.Null(combat.GetCombatSituationMembers(second));
            Assert.Empty(combat.GetMembersInCombat());
        }
    }
}
