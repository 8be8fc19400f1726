// Game time, needs and autonomy, and the interactions of needs.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Buff;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Headlines;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Components.Stats;
using Assets.Scripts.Interactions;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestGame;
using Priority = Assets.Scripts.Interactions.Interaction.InteractionPriority;
using StatType = Assets.Scripts.Components.StatisticComponent.StatType;

namespace Game.Tests
{
    /// <summary>
    /// Runs a level and tests game time, alarms, day and night, needs, buffs, stats, headlines and
    /// the needs-driven interactions, often by setting state directly rather than through input.
    /// Tuning reads components from ResourceDB prefabs, so these tests call and change interaction
    /// and buff definitions there. SetNeed, AddMood and Queue change a character's motives, mood
    /// and queue the way the game's own calls would. StepUntil then advances frames until a
    /// condition holds or its frame limit is reached. FastForwardTo speeds the clock to a given
    /// hour and sets it back to 1000, which the time-based expectations below are computed from.
    /// </summary>
    public class NeedsTests
    {
        /// <summary>
        /// Reads the component from whatever ResourceDB.GetPrefab returns for the name, not from a
        /// character in the level.
        /// </summary>
        private static T Tuning<T>(string name) where T : Component => ResourceDB.GetPrefab(name).GetComponent<T>();

        private static BuffDefinition Buff(string name) => Tuning<BuffDefinition>(name);

        private static GameObject Ada() => GameDriver.Find("Ada");

        /// <summary>
        /// Unlike the controls tests, this leaves out main characters, so Ada is never among the
        /// townsfolk here.
        /// </summary>
        private static GameObject[] Townsfolk() => FindAll<CharacterDescriptionComponent>()
            .Where(c => c.Faction == FactionManager.FactionType.PLAYER && !c.IsMainCharacter()).Select(c => c.gameObject).ToArray();

        private static MotiveIntensityPair Need(GameObject who, Motive motive) => who.GetComponent<MotiveComponent>().GetMotiveData(motive);

        /// <summary>
        /// ModifyMotive takes a change, so the target is reached by passing the difference: going
        /// from 70 to 25 passes -45.
        /// </summary>
        private static void SetNeed(GameObject who, Motive motive, float value) =>
            who.GetComponent<MotiveComponent>().ModifyMotive(motive, value - Need(who, motive).Value);

        private static float Mood(GameObject who) => who.GetComponent<StatisticComponent>().GetStatValue(StatType.MOOD);

        // MOOD starts at 0, so it is the sum of what the buffs add.
        private static float BuffMood(BuffComponent buffs) => buffs.Buffs.Sum(buff => buff.Definition.AppliedStats[0].BaseValue);

        /// <summary>
        /// The modifier is created unapplied and filled in first; ApplyModifiers then recomputes
        /// MOOD with the added value.
        /// </summary>
        private static void AddMood(GameObject who, int change)
        {
            StatisticComponent stats = who.GetComponent<StatisticComponent>();
            StatModifier modifier = stats.CreateModifierNoApply(StatType.MOOD);
            modifier.ModType = StatModifier.ModificationType.ADD;
            modifier.ModifierValue = change;
            stats.ApplyModifiers();
        }

        private static Interaction Current(GameObject who) => who.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction;

        /// <summary>
        /// Gives the definition's asset name, not the localized name used in the controls tests.
        /// </summary>
        private static string Doing(GameObject who) => Current(who)?.InteractionDefinition.name;

        // What the radial menu item calls for the selected character.
        private static void Queue(string definition, GameObject actor, GameObject target, Priority priority = Priority.USER_DIRECTED) =>
            Tuning<InteractionDefinition>(definition).Queue(new List<InteractionData> { new InteractionData(actor, target, priority) });

        /// <summary>
        /// Game ticks are counted in milliseconds, so dividing by milliseconds per hour gives game
        /// hours.
        /// </summary>
        private static float Hours() => Services.DateTime.GameTicksElapsed / (float)TimeConstants.kMillisecondsPerHour;

        // The clock's tuned speed (game seconds per real second), raised until the hour of day is reached.
        private static void FastForwardTo(GameDriver game, float hour)
        {
            // Stops within 0.6 h of the target hour or after 200 frames. It then restores 1000
            // game seconds per real second and steps once at that speed.
            Services.DateTime.RealTimeToGameTimeMultiplier = 20000f;
            StepUntil(game, () => Math.Abs(Services.DateTime.GetHourOfDay() - hour) < 0.6f, 200);
            Services.DateTime.RealTimeToGameTimeMultiplier = 1000f;
            game.Step(1);
        }

        /// <summary>
        /// Reads TextMeshProUGUI only; a missing object throws.
        /// </summary>
        private static string UIText(string name) => GameDriver.Find(name, true).GetComponent<TextMeshProUGUI>().text;

        private static void RemoveAllFood() => Services.InventoryManager.RemoveItemType(InventoryItemType.FOOD, Services.InventoryManager.GetCount(InventoryItemType.FOOD));

        [Fact]
        public void Clock_RunsWithGameTime_InFiveMinuteSteps_ChangesDays()
        {
            using GameDriver game = Level();
            float start = Hours();
            // At 1000 game seconds per real second, 3.6 s is 3600 game seconds, which is one game
            // hour.
            game.Execute("wait 3.6");
            Assert.InRange(Hours() - start, 0.99f, 1.01f);
            var date = Services.DateTime.GetFormattedDate();
            // The clock shows minutes rounded down to a multiple of five: 14:37 reads "14:35".
            // Hours are not padded, but minutes take two digits.
            Assert.Equal($"{date.Hours}:{date.Minutes - date.Minutes % 5:00}", UIText("DateTime"));

            Assert.Equal("Days Remaining: 4", UIText("TimeRemainingText"));
            // Running on to 1 a.m. crosses midnight into day 1, and the days remaining go from 4
            // to 3.
            FastForwardTo(game, 1f);
            Assert.Equal(1, Services.DateTime.GetFormattedDate().Days);
            Assert.Equal("Days Remaining: 3", UIText("TimeRemainingText"));
            // Hours is the hour of the day: 25 days and 8 hours gives 8, not 608.
            Assert.Equal(8, new FormattedDate(25L * TimeConstants.kMillisecondsPerDay + 8 * TimeConstants.kMillisecondsPerHour).Hours);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Alarms_FireOnceInTimeOrder_SkippingCancelledOnesAndDestroyedOwners()
        {
            using GameDriver game = Level();
            AlarmService alarms = Services.AlarmService;
            var fired = new List<string>();
            var owner = new GameObject("Owner");
            var gone = new GameObject("Gone");
            // Delays are in game hours: at 3.6 s per hour, "early" falls due at 3.6 s and "late"
            // at 7.2 s, one in each 4-second wait.
            alarms.AddAlarm(owner, "late", 2f, () => fired.Add("late"));
            alarms.AddAlarm(owner, "early", 1f, () => fired.Add("early"));
            int cancelled = alarms.AddAlarm(owner, "cancelled", 1.5f, () => fired.Add("cancelled"));
            alarms.AddAlarm(gone, "gone", 1f, () => fired.Add("gone"));
            // Half an hour before the current hour of day has already passed, so this alarm is set
            // for the next day and stays silent here.
            alarms.SetAlarmForTime(owner, "tomorrow", Services.DateTime.GetHourOfDay() - 0.5f, () => fired.Add("tomorrow"));
            Assert.True(alarms.CancelAlarm(cancelled));
            // A second cancel of the same id returns false.
            Assert.False(alarms.CancelAlarm(cancelled));
            // The owner is destroyed before any alarm is due, so "gone" never fires.
            UnityEngine.Object.Destroy(gone);

            game.Execute("wait 4");
            Assert.Equal(new[] { "early" }, fired);
            game.Execute("wait 4");
            Assert.Equal(new[] { "early", "late" }, fired);

            // An alarm that cancels itself from its callback leaves the next due alarm to fire.
            int self = 0;
            // The lambda reads self only when it runs, by which time AddAlarm has returned the id.
            self = alarms.AddAlarm(owner, "self", 1f, () => { fired.Add("self"); alarms.CancelAlarm(self); });
            alarms.AddAlarm(owner, "next", 1f, () => fired.Add("next"));
            game.Execute("wait 4");
            Assert.Equal(new[] { "early", "late", "self", "next" }, fired);
        }

        [Fact]
        public void DayNight_SunLightsTheDay_MoonAndStarsTheNight()
        {
            using GameDriver game = Level();
            DayNightController sky = Find<DayNightController>();
            FastForwardTo(game, 12f);
            // At noon the sun is near full intensity, the moon is off and the stars' particles are
            // stopped.
            Assert.InRange(sky.GetComponent<Light>().intensity, 0.9f, 1f);
            Assert.False(sky.Moon.enabled);
            Assert.True(sky.Stars.isStopped);

            FastForwardTo(game, 23f);
            Assert.Equal(0f, sky.GetComponent<Light>().intensity, 2);
            Assert.True(sky.Moon.enabled);
            Assert.True(!sky.Stars.isStopped && sky.Stars.gameObject.activeSelf);

            FastForwardTo(game, 9f);
            Assert.False(sky.Stars.gameObject.activeSelf);
        }

        [Fact]
        public void Campfire_BurnsFromEveningToMorning()
        {
            using GameDriver game = Level();
            // The toggled object belongs to the first TimeEnabledComponent found, which the test
            // takes to be the campfire.
            GameObject fire = Find<TimeEnabledComponent>().ObjectToToggle;
            var burning = new List<bool> { fire.activeSelf };
            foreach (float hour in new[] { 18.5f, 5.5f, 6.5f })
            {
                FastForwardTo(game, hour);
                burning.Add(fire.activeSelf);
            }
            // The fire is out at the start, burning at 18:30 and still at 05:30, and out again at
            // 06:30.
            Assert.Equal(new[] { false, true, true, false }, burning);
        }

        [Fact]
        public void Autonomy_IdleCharactersQueueWhatBestMeetsTheirNeeds()
        {
            using GameDriver game = Level();
            GameObject[] pair = Townsfolk().Take(2).ToArray();
            SetNeed(pair[0], Motive.FOOD, 35f);
            SetNeed(pair[1], Motive.FOOD, 100f);
            var chosen = new string[2];
            StepUntil(game, () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    // The ?? keeps the first autonomous choice of each character, so later
                    // interactions do not overwrite it.
                    chosen[i] = chosen[i] ?? (Current(pair[i])?.Priority == Priority.AUTONOMY ? Doing(pair[i]) : null);
                }
                return chosen.All(name => name != null);
            }, 60);
            // The hungry one (35) eats from storage; the one with a full need (100) must pick
            // something else.
            Assert.Equal("EatFromStorage", chosen[0]);
            Assert.NotEqual("EatFromStorage", chosen[1]);
        }

        [Fact]
        public void Needs_DecayWithGameTime_AndABadMoodLowersPopularity()
        {
            using GameDriver game = Level();
            GameObject who = Townsfolk()[0];
            AddMood(who, -60);
            float relax = Need(who, Motive.RELAX).Value;
            float popularity = Services.Town.Popularity;

            // 7.2 s is two game hours at the default clock speed.
            game.Execute("wait 7.2");
            // Relax falls by about 3.4 to 4.1 over those two hours, while health stays at its
            // maximum.
            Assert.InRange(relax - Need(who, Motive.RELAX).Value, 3.4f, 4.1f);
            Assert.Equal(Need(who, Motive.HEALTH).MaxValueWithOverride, Need(who, Motive.HEALTH).Value);
            // With mood lowered by 60, popularity falls by 3 to 4.5 over the same two hours.
            Assert.InRange(popularity - Services.Town.Popularity, 3f, 4.5f);
        }

        [Fact]
        public void Buffs_FollowTheMotiveBands_ChangeMood_AndExpire()
        {
            using GameDriver game = Level();
            GameObject who = Townsfolk()[0];
            BuffComponent buffs = who.GetComponent<BuffComponent>();
            RemoveAllFood();
            SetNeed(who, Motive.FOOD, 25f);
            // A food need of 25 falls in the Hungry band, and mood equals what the buffs add.
            Assert.True(buffs.HasBuff(Buff("Hungry")));
            Assert.Equal(BuffMood(buffs), Mood(who));
            // It stays while the motive stays in its band, through the periodic updates of a game hour.
            Assert.True(Enumerable.Range(0, 36).All(frame => { game.Step(1); return buffs.HasBuff(Buff("Hungry")); }));
            SetNeed(who, Motive.FOOD, 5f);
            // Dropping to 5 swaps Hungry for Starving; going back to 50 removes Starving.
            Assert.True(buffs.HasBuff(Buff("Starving")) && !buffs.HasBuff(Buff("Hungry")));
            SetNeed(who, Motive.FOOD, 50f);
            Assert.False(buffs.HasBuff(Buff("Starving")));
            Assert.Equal(BuffMood(buffs), Mood(who));

            buffs.AddBuff(Buff("WellRested"));
            Assert.Equal(BuffMood(buffs), Mood(who));
            // At 10000, 1.6 s is 16000 game seconds, about 4.4 game hours, after which WellRested
            // has run out and mood has dropped by its share.
            Services.DateTime.RealTimeToGameTimeMultiplier = 10000f;
            game.Execute("wait 1.6");
            Assert.False(buffs.HasBuff(Buff("WellRested")));
            Assert.Equal(BuffMood(buffs), Mood(who));
        }

        [Fact]
        public void Stats_InitialStatsReadTheirValues_AndStaminaSetsMaximumHealth()
        {
            using GameDriver game = Level();
            StatisticComponent fresh = new GameObject("Statue").AddComponent<StatisticComponent>();
            fresh.InitialStats = new[] { new StatisticComponent.StatValuePair { Type = StatType.MOOD, BaseValue = 5 } };
            // The stats come from InitialStats only once Initialize runs, so they must be set
            // first.
            fresh.Initialize();
            Assert.Equal(5f, fresh.GetStatValue(StatType.MOOD));

            GameObject ada = Ada();
            StatisticComponent stats = ada.GetComponent<StatisticComponent>();
            MotiveIntensityPair health = Need(ada, Motive.HEALTH);
            // Maximum health is ten times stamina.
            Assert.Equal(stats.GetStatValue(StatType.STAMINA) * 10f, health.MaxValueWithOverride);
            SetNeed(ada, Motive.HEALTH, health.MaxValueWithOverride / 2f);
            stats.GetStatData(StatType.STAMINA).ChangeBaseValue(1);
            Assert.Equal(stats.GetStatValue(StatType.STAMINA) * 10f, health.MaxValueWithOverride);
            // Raising stamina keeps the health fraction: with stamina 5, half health is 25 of 50,
            // and with stamina 6 it is 30 of 60.
            Assert.Equal(health.MaxValueWithOverride / 2f, health.Value, 3);
        }

        [Fact]
        public void BuffList_ShowsTheSelectedCharactersBuffs_AndItsButtonSeeksARemedy()
        {
            using GameDriver game = Level();
            GameObject ada = Ada();
            RemoveAllFood();
            SetNeed(ada, Motive.FOOD, 25f);
            // Two food are put back after emptying the store, so the remedy the button seeks can
            // succeed.
            Services.InventoryManager.AddItem(Tuning<CatalogData>("Food"), 2);
            game.Execute("point Ada");
            game.Execute("click");
            GameObject button = GameDriver.Find("BuffButton(Clone)", true);
            Assert.True(button.GetComponent<Button>().interactable);
            // The button shows the Hungry buff's icon.
            Assert.Same(Buff("Hungry").Icon, button.GetComponent<Assets.Scripts.UI.Widgets.BuffButton>().Icon.sprite);

            game.Execute("point BuffButton(Clone)");
            game.Execute("click");
            // The button's remedy is queued at FULFILL_NEEDS priority and turns out to be eating
            // from storage.
            StepUntil(game, () => Current(ada)?.Priority == Priority.FULFILL_NEEDS, 30);
            Assert.Equal("EatFromStorage", Doing(ada));
        }

        [Fact]
        public void Headlines_AttentionForStatPoints_RingAndHealthBarWhenSelected_BalloonShowsABuff()
        {
            using GameDriver game = Level();
            HeadlineManagerComponent headline = Ada().GetComponent<HeadlineManagerComponent>();
            // Only Ada shows the attention marker; the first townsperson does not, and no
            // selection ring shows before selecting.
            Assert.True(headline.Attention.IsVisible);
            Assert.False(Townsfolk()[0].GetComponent<HeadlineManagerComponent>().Attention.IsVisible);
            Assert.False(headline.SelectionDisplay.IsVisible);

            game.Execute("point Ada");
            game.Execute("click");
            SetNeed(Ada(), Motive.HEALTH, Need(Ada(), Motive.HEALTH).MaxValueWithOverride / 2f);
            game.Step(1);
            SelectionDisplayComponent ring = headline.SelectionDisplay;
            Assert.True(ring.IsVisible);
            Assert.Same(ring.FocusedSpriteImage, ring.SelectionSprite.sprite);
            // The bar keeps two pixels at its base and scales the rest: with a 100-wide
            // background, half health gives (100 - 2) / 2 + 2 = 51.
            Assert.Equal((ring.HealthBG.size.x - ring.TwoHealthPixelWidth) / 2f + ring.TwoHealthPixelWidth, ring.HealthFG.size.x, 3);

            var balloon = headline.HeadlineInstance.GetComponent<ThoughtBalloonComponent>();
            BuffComponent buffs = Ada().GetComponent<BuffComponent>();
            buffs.AddBuff(Buff("WellRested"));
            Services.DateTime.RealTimeToGameTimeMultiplier = 10000f;
            // With the clock sped up, up to 300 frames are allowed for the balloon to show one of
            // Ada's buff icons.
            StepUntil(game, () => balloon.IsVisible, 300);
            Assert.Contains(balloon.IconRenderer.sprite, buffs.Buffs.Select(buff => buff.Definition.Icon));
        }

        [Fact]
        public void EatFromStorage_TakesOneFoodFromTheInventory_CarriesIt_AndEatsIt()
        {
            using GameDriver game = Level();
            GameObject ada = Ada();
            SetNeed(ada, Motive.FOOD, 40f);
            Queue("EatFromStorage", ada, GameDriver.Find("Storage"));

            int stored = 0;
            StepUntil(game, () =>
            {
                bool taken = CarryPosture.GetCarriedObject(ada) != null;
                // The count is recorded until the frame the food is picked up, so it holds the
                // stock just before the pickup.
                stored = taken ? stored : Services.InventoryManager.GetCount(InventoryItemType.FOOD);
                return taken;
            }, 300);
            GameObject food = CarryPosture.GetCarriedObject(ada);
            Assert.Equal(stored - 1, Services.InventoryManager.GetCount(InventoryItemType.FOOD));
            StepUntil(game, () => Need(ada, Motive.FOOD).Value > 80f, 50);
            // The carried food object is destroyed once eaten, which Unity's == null reports as
            // true.
            Assert.True(food == null);
            Assert.Equal(PostureType.STANDING, ada.GetComponent<PostureComponent>().CurrentPosture.Tuning.PostureType);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void SleepInBed_ByDayANapInBedThenOutAgain_Rested()
        {
            using GameDriver game = Level();
            GameObject ada = Ada();
            GameObject bed = GameDriver.Find("Bed");
            PostureComponent posture = ada.GetComponent<PostureComponent>();
            SetNeed(ada, Motive.ENERGY, 40f);
            Queue("SleepInBed", ada, bed);

            // Being parented to the bed marks the moment Ada lies down. By day the interaction is
            // shown as "Nap".
            StepUntil(game, () => ada.transform.parent == bed.transform, 300);
            Assert.Equal(PostureType.LYING_IN_BED, posture.CurrentPosture.Tuning.PostureType);
            Assert.Equal("Nap", Current(ada).GetLocalizedName());
            float start = Hours();
            float energy = Need(ada, Motive.ENERGY).Value;

            StepUntil(game, () => posture.CurrentPosture.Tuning.PostureType == PostureType.STANDING, 120);
            // The nap lasts about two game hours and restores 16 to 19 energy. Ada then stands
            // again, off the bed but within 3 units of it, with WellRested.
            Assert.InRange(Hours() - start, 1.95f, 2.2f);
            Assert.InRange(Need(ada, Motive.ENERGY).Value - energy, 16f, 19f);
            Assert.NotEqual(bed.transform, ada.transform.parent);
            Assert.InRange(Vector3.Distance(ada.transform.position, bed.transform.position), 0.5f, 3f);
            Assert.True(ada.GetComponent<BuffComponent>().HasBuff(Buff("WellRested")));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void SleepInBed_AutonomousNeedsTheTunedDeficit_NapsCountHalfByDay()
        {
            using GameDriver game = Level();
            GameObject ada = Ada();
            GameObject bed = GameDriver.Find("Bed");
            SleepInBed sleep = Tuning<SleepInBed>("SleepInBed");
            SetNeed(ada, Motive.ENERGY, 95f);
            // At 95 energy an autonomous sleep fails the test while a user-ordered one passes.
            Assert.False(sleep.Test(ada, bed, true));
            Assert.True(sleep.Test(ada, bed, false));
            SetNeed(ada, Motive.ENERGY, 85f);
            Assert.True(sleep.Test(ada, bed, true));
            sleep.MinEnergyDeficitBeforeAutonomousSleep = 20;
            // Raising the tuned minimum deficit to 20 makes the same 85 energy fail for autonomy.
            Assert.False(sleep.Test(ada, bed, true));

            var data = new InteractionData(ada, bed, Priority.AUTONOMY);
            Assert.True(sleep.IsNap());
            // A nap halves the autonomy score; moving SleepStartHour to 7 makes it full sleep with
            // score 1 and the name "Sleep in Bed".
            Assert.Equal(0.5f, sleep.GetScoreMultiplier(data));
            sleep.SleepStartHour = 7;
            Assert.False(sleep.IsNap());
            Assert.Equal(1f, sleep.GetScoreMultiplier(data));
            Assert.Equal("Sleep in Bed", sleep.GetLocalizedName(data));
        }

        [Fact]
        public void Collapse_AtNoEnergyTheCharacterSleepsOnTheSpot_ThenRecovers()
        {
            using GameDriver game = Level();
            GameObject who = Townsfolk()[0];
            Animator animator = who.GetComponentInChildren<Animator>();
            SetNeed(who, Motive.ENERGY, 0f);
            game.Step(2);
            // At no energy, within two frames the character collapses at MOTIVE_DISTRESS priority
            // and the Asleep_b animator flag is set.
            Assert.Equal("Collapse", Doing(who));
            Assert.Equal(Priority.MOTIVE_DISTRESS, Current(who).Priority);
            Assert.True(animator.GetBool("Asleep_b"));

            StepUntil(game, () => Doing(who) != "Collapse", 60);
            Assert.False(animator.GetBool("Asleep_b"));
            // The collapse ends with energy between 24 and 25 and the flag cleared.
            Assert.InRange(Need(who, Motive.ENERGY).Value, 24f, 25f);
        }

        [Fact]
        public void Die_AtNoHealthTheCharacterDiesAndIsMourned_TheMainCharactersDeathEndsTheGame()
        {
            using GameDriver game = Level();
            GameObject who = Townsfolk()[0];
            float popularity = Services.Town.Popularity;
            // The Change Motive command starts "Die" at once, with the Death_b animator flag set.
            game.Execute("menu " + GameDriver.DisplayName(who) + " Change Motive");
            Assert.Equal("Die", Doing(who));
            Assert.True(who.GetComponentInChildren<Animator>().GetBool("Death_b"));
            StepUntil(game, () => who == null, 30);
            // The character's object is destroyed within 30 frames, and each such death costs
            // exactly 10 popularity.
            Assert.Equal(popularity - 10f, Services.Town.Popularity);

            game.Execute("menu Ada Change Motive");
            StepUntil(game, () => Ada() == null, 30);
            // Ada's death brings up the end screen with this reason.
            Assert.Equal("Ada has died.", UIText("ReasonText"));
        }

        [Fact]
        public void DesertTown_AMiserableTownspersonRunsOffUnstoppably_AndPopularityDrops()
        {
            using GameDriver game = Level();
            GameObject who = Townsfolk()[0];
            DesertTown desert = Tuning<DesertTown>("DesertTown");
            Assert.False(desert.Test(who, who, true));
            AddMood(who, -150);
            AddMood(Ada(), -150);
            // Mood lowered by 150 lets a townsperson pass the desert test, but Ada still does not.
            Assert.True(desert.Test(who, who, true));
            Assert.False(desert.Test(Ada(), Ada(), true));

            Queue("DesertTown", who, who, Priority.AUTONOMY);
            game.Step(2);
            Interaction deserting = Current(who);
            // Queued at AUTONOMY, the desertion runs at FORCED priority. A later user order
            // neither replaces it nor gives it a reason to exit.
            Assert.Equal(Priority.FORCED, deserting.Priority);
            Queue("GoHere", who, GameDriver.Find("Terrain"));
            game.Step(2);
            Assert.Same(deserting, Current(who));
            Assert.False(deserting.HasAnyExitReason);

            float popularity = 0f;
            StepUntil(game, () =>
            {
                bool gone = who == null;
                // Popularity is sampled until the frame the character is gone, so the drop
                // measured is the one caused by leaving.
                popularity = gone ? popularity : Services.Town.Popularity;
                return gone;
            }, 400);
            Assert.InRange(popularity - Services.Town.Popularity, 10f, 12f);
        }

        [Fact]
        public void ViewObject_SittingByTheFireRelaxes_OnlyWhileItBurns()
        {
            using GameDriver game = Level();
            GameObject who = Townsfolk()[0];
            GameObject campfire = GameDriver.Find("Campfire");
            var data = new InteractionData(who, campfire, Priority.AUTONOMY);
            var gains = new List<float>();
            foreach (float hour in new[] { 8f, 19f })
            {
                FastForwardTo(game, hour);
                // The fire's score multiplier is 0 at 8:00 and 1 at 19:00, after it is lit.
                Assert.Equal(hour > 18f ? 1f : 0f, Tuning<ViewObject>("SitByFire").GetScoreMultiplier(data));
                SetNeed(who, Motive.RELAX, 40f);
                Queue("SitByFire", who, campfire);
                StepUntil(game, () => Doing(who) == "SitByFire", 5);
                StepUntil(game, () => Doing(who) != "SitByFire", 150);
                gains.Add(Need(who, Motive.RELAX).Value - 40f);
            }
            // By day sitting by the cold fire gains nothing, and relax may even fall a little; at
            // night it gains 26 to 30.
            Assert.InRange(gains[0], -4f, 0f);
            Assert.InRange(gains[1], 26f, 30f);
        }
    }
}
