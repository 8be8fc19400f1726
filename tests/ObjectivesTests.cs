// Objectives and game over, fog of war, the event bus, localization and the test data classes.
using System.Linq;
using Assets.Scripts.AutoTest;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using Assets.Scripts.UI.Widgets;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own level with Level() and, through the using declaration, disposes the
    /// driver when the method returns, so no state is carried from one test to the next.
    /// </summary>
    public class ObjectivesTests
    {
        /// <summary>Counts the global events its object receives.</summary>
        private class EventProbe : MonoBehaviour, IGlobalEventHandler
        {
            /// <summary>
            /// Counts every call whatever the event type, so a test reads it as the number of
            /// deliveries that reached this object.
            /// </summary>
            public int Received;

            public void OnEvent(GlobalEventType eventType, BaseEventData eventData)
            {
                Received++;
            }
        }

        [Fact]
        public void Objectives_TickWhenTheirEventFires()
        {
            using GameDriver game = Level();
            // Single throws unless exactly one objective label contains "popularity", so the test
            // fails at once if the list holds none or several.
            ObjectiveListItem popularity = FindAll<ObjectiveListItem>().Single(item => item.Label.text.Contains("popularity"));
            Assert.False(popularity.ToggleObject.isOn);

            Services.Town.ChangePopularity(Services.Town.MaxPopularity);
            Assert.True(popularity.ToggleObject.isOn);

            // Dropping popularity again unticks the toggle, yet the tracker keeps HasEverBeenMet
            // true: a past success is remembered after the condition stops holding.
            Services.Town.ChangePopularity(-Services.Town.MaxPopularity);
            Assert.False(popularity.ToggleObject.isOn);
            Assert.True(Services.Objectives.GetObjectives().Single(tracker => tracker.Tuning.LocalizedName.Contains("popularity")).HasEverBeenMet);
        }

        [Fact]
        public void DaysRunOut_ShowTheGameOverScreen_ThenTheTitleScreen()
        {
            using GameDriver game = Level();
            // One second per step and a tenfold game clock make a game day pass in few steps,
            // which keeps both loops below short.
            game.FrameTime = 1f;
            Services.DateTime.RealTimeToGameTimeMultiplier *= 10f;
            TMPro.TextMeshProUGUI daysText = GameDriver.Find("TimeRemainingText", true).GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("Days Remaining: " + Services.Objectives.DaysToComplete, daysText.text);

            // Steps one frame at a time until the formatted date reports the first whole day.
            while (Services.DateTime.GetFormattedDate().Days < 1)
            {
                game.Step(1);
            }
            Assert.Equal("Days Remaining: " + (Services.Objectives.DaysToComplete - 1), daysText.text);

            // Transform.Find also returns inactive children, so the still hidden screen is found;
            // First takes it from the first canvas that holds one.
            GameOverScreen gameOver = FindAll<Canvas>().Select(canvas => canvas.transform.Find("GameOverScreen")).First(t => t != null).GetComponent<GameOverScreen>();
            while (!gameOver.gameObject.activeSelf)
            {
                game.Step(1);
            }
            // The screen is expected to open exactly when the remaining days reach zero.
            Assert.Equal(0, Services.Objectives.DaysToComplete - Services.DateTime.GetFormattedDate().Days);
            // Waits the screen's own delay plus two seconds of margin for the fade and the scene
            // change.
            game.Wait(gameOver.SecondsToWaitBeforeFadeOut + 2f);
            Assert.Equal("TitleScreen", GameDriver.SceneName());
        }

        [Fact]
        public void FogOfWar_CoversTheBanditUntilATownspersonComesNear()
        {
            using GameDriver game = Level();
            GameObject bandit = GameDriver.Find("Bandit"), ada = GameDriver.Find("Ada");
            // Ada stays in town rather than napping in a far bed, from where the walk takes longer.
            Quiet(bandit);
            Vector3 spot = bandit.transform.position;
            // True once a radial menu item exists or Ada's visible interaction targets the bandit;
            // with no visible interaction the ?. yields null, which is not the bandit.
            System.Func<bool> offered = () => FindAll<InteractionMenuItem>().Length > 0 || ada.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction?.Target == bandit;
            var fog = Find<FoW.FogOfWar>();
            Assert.True(fog.IsInCompleteFog(spot));
            // The volumetric fog is expected to hold exactly the pixels of the fog-of-war texture.
            Assert.Equal(fog.fogTexture.GetPixels32(), Find<VolumetricFogAndMist.VolumetricFog>().fogOfWarTextureData);

            // Covered: hovering shows nothing of it, a right click offers nothing, and it stays still.
            // The host's own frame, so that no one walks out from under the pointer.
            game.FrameTime = 1f / 50f;
            // Ada is selected first so that the right clicks below give orders to her.
            game.Execute("point Ada");
            game.Execute("click");
            game.Execute("point Bandit");
            Assert.Null(GameDriver.Find("HoverNameText", true));
            game.Execute("rclick");
            Assert.False(offered());
            // Ten seconds pass and the bandit has not moved while covered.
            game.Wait(10f);
            Assert.Equal(spot, bandit.transform.position);

            // Ada goes near it: from then on it can be seen and attacked, and it moves again.
            game.Execute("point 22 17");
            game.Execute("rclick");
            // Steps until the bandit's spot leaves complete fog, with a cap of 1000 steps.
            StepUntil(game, () => !fog.IsInCompleteFog(spot), 1000);
            game.Execute("point Bandit");
            Assert.Equal("Bandit", GameDriver.Find("HoverNameText", true).GetComponent<UnityEngine.UI.Text>().text);
            game.Execute("rclick");
            Assert.True(offered());
            game.Wait(10f);
            // Once uncovered, the bandit is expected to move within ten seconds.
            Assert.NotEqual(spot, bandit.transform.position);
        }

        [Fact]
        public void EventBus_DeliversImmediateAndOnceDelayedEvents_ToActiveListenersOnly()
        {
            using GameDriver game = Level();
            // A new GameObject is active, so the probe can receive events.
            var probe = new GameObject("Probe").AddComponent<EventProbe>();
            Services.EventsManager.AddListener(GlobalEventType.kObjectSelectChanged, probe.gameObject);

            // TriggerEvent delivers at once, before any frame step.
            Services.EventsManager.TriggerEvent(GlobalEventType.kObjectSelectChanged, null);
            Assert.Equal(1, probe.Received);

            // Two delayed triggers of one type in the same frame: nothing arrives before the step,
            // and after it the count rises by one only, so the repeat is merged.
            Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kObjectSelectChanged);
            Services.EventsManager.TriggerDelayedEvent(GlobalEventType.kObjectSelectChanged);
            Assert.Equal(1, probe.Received);
            game.Step(1);
            Assert.Equal(2, probe.Received);

            // The listener stays registered, but an inactive object receives nothing.
            probe.gameObject.SetActive(false);
            Services.EventsManager.TriggerEvent(GlobalEventType.kObjectSelectChanged, null);
            Assert.Equal(2, probe.Received);
        }

        [Fact]
        public void InteractionNames_ShowTheTargetsName()
        {
            using GameDriver game = Level();
            game.Execute("point Ada");
            game.Execute("click");
            game.Execute("point Tree1");
            game.Execute("rclick");
            // Two steps give the queued interaction time to show its name.
            game.Step(2);
            // The expected text is built from the catalog name rather than a fixed string, so the
            // assertion holds whatever that name is.
            string tree = Services.Catalog.GetCatalog(GameDriver.Find("Tree1")).LocalizedName;
            Assert.Contains("Harvest " + tree, GameDriver.Find("InteractionNameText", true).GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void TestDataClasses_AddToTheInventory_AndSetUpNamedObjects()
        {
            using GameDriver game = Level();
            CatalogData tree = Services.Catalog.GetCatalog(GameDriver.Find("Tree1"));
            // First throws if the inventory holds no food at the start.
            CatalogData food = Services.InventoryManager.GetCanonicalsInInventory(InventoryItemType.FOOD).First().Key;
            int before = Services.InventoryManager.GetCount(food);

            new TestAddToInventory { Catalog = food, Count = 3 }.AddToInventory();
            Assert.Equal(before + 3, Services.InventoryManager.GetCount(food));

            // Spawn returns the object, and after a step Find("Tree9") is expected to return that
            // same object, named after DesiredName.
            GameObject spawned = new TestSetUpObject { DesiredName = "Tree9", Catalog = tree, Position = new Vector3(5f, 0f, 20f), Rotation = new Vector3(0f, 90f, 0f) }.Spawn();
            game.Step(1);
            Assert.Same(spawned, GameDriver.Find("Tree9"));
            Assert.Equal(new Vector3(5f, 0f, 20f), spawned.transform.position);
            // Compared to three decimal places, because the Euler angles are read back from a
            // rotation with float error.
            Assert.Equal(90f, spawned.transform.eulerAngles.y, 3);
            Assert.Same(tree, Services.Catalog.GetCatalog(spawned));
            Assert.Empty(game.Errors);
        }
    }
}
