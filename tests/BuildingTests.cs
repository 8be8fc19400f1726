// The build panel and placement, construction, learning a recipe, the walls toggle and town
// popularity.
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Events;
using Assets.Scripts.UI.StateMachine;
using Assets.Scripts.UI.Widgets.Building;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using Xunit;
using static Game.Tests.TestGame;
using Item = Assets.Scripts.Components.InventoryItemType;

namespace Game.Tests
{
    /// <summary>
    /// Drives a running level through GameDriver's text commands (point, click, press, rclick,
    /// menu, load) to check the build panel and the life of a building. Choosing a panel button
    /// puts the UI into InBuildState with a ghost building that snaps to the grid, turns, and is
    /// placed only when the inventory covers its cost; a character then builds it piece by piece.
    /// LevelWithAda and Place give the tests a shared start and the point, click, point, click
    /// order the panel needs. Other tests cover reloading an unfinished building, learning a
    /// recipe, the walls toggle and the town's popularity, and most end by asserting that the
    /// driver logged no errors.
    /// </summary>
    public class BuildingTests
    {
        /// <summary>
        /// The panel's buttons share one clone name, so the driver's "#n" suffix picks one of them:
        /// no suffix for the first, which the tests use as storage, then #2 for the house and #3
        /// for the shop.
        /// </summary>
        private const string Storage = "BuildableItemButton(Clone)", House = Storage + "#2", Shop = Storage + "#3";

        /// <summary>
        /// A listener for the events manager that counts every event it receives, whatever its type
        /// or data, so a test can check how often an event fired.
        /// </summary>
        private class EventCounter : MonoBehaviour, IGlobalEventHandler
        {
            public int Count;

            public void OnEvent(GlobalEventType eventType, BaseEventData eventData) => Count++;
        }

        // Ada (first on the main characters' panel) selected, once the level's wood pile is in
        // storage, so the wood count holds still.
        private static GameDriver LevelWithAda()
        {
            GameDriver game = Level();
            // Longer frames let the level's wood pile reach storage sooner; the pile's object is
            // gone once it is stored, and 1000 caps the number of steps.
            game.FrameTime = 0.5f;
            StepUntil(game, () => !GameDriver.Find("Wood pile"), 1000);
            // Back to shorter frames, so the tests that follow step the game finely.
            game.FrameTime = 0.1f;
            // Selects the first character button (Ada), so later placements and studies go to her.
            game.Execute("point CharacterButton_0");
            game.Execute("click");
            return game;
        }

        private static void Place(GameDriver game, string button, string spot, bool rotate = false)
        {
            game.Execute("point " + button);
            game.Execute("click");
            game.Execute("point " + spot);
            // "press R" turns the ghost before the click; otherwise one frame passes, so the ghost
            // can follow the pointer to the spot before the click places it.
            game.Execute(rotate ? "press R" : "frames 1");
            game.Execute("click");
        }

        /// <summary>
        /// Returns null when no building has the name, and throws when more than one has it.
        /// </summary>
        private static BuildingComponent Building(string name) => FindAll<BuildingComponent>().SingleOrDefault(b => b.name == name);
        private static Material MaterialOf(GameObject go) => go.GetComponent<Renderer>().sharedMaterial;
        /// <summary>
        /// Unbuilt pieces are drawn with the tuning's NotYetBuilt material, so comparing materials
        /// tells built pieces from unbuilt ones.
        /// </summary>
        private static bool Unbuilt(GameObject piece) => MaterialOf(piece) == GlobalGameData.Tuning.NotYetBuilt;
        private static int Count(Item type) => Services.InventoryManager.GetCount(type);
        private static bool Placing() => Services.UI.GetCurrentState() is InBuildState;

        [Fact]
        public void BuildPanel_GhostFollowsTheMouse_RotatesAndIsPlacedForItsCost_ThenTheBuilderIsSent()
        {
            using GameDriver game = LevelWithAda();
            // The pointer rests on the level's House before the button is clicked, so the ghost
            // starts over that building at (10, 0, -8) and shows the invalid material.
            game.Execute("point House");
            game.Execute("point " + House);
            game.Execute("click");
            Assert.True(Placing() && Services.UI.GridProjector.activeSelf);
            BuildingComponent ghost = Building("House(Clone)");
            Assert.Equal(new Vector3(10f, 0f, -8f), ghost.transform.position);
            Assert.Same(GlobalGameData.Tuning.InvalidPlacement, MaterialOf(ghost.gameObject));
            int wood = Count(Item.WOOD), stone = Count(Item.STONE);
            // A click while the spot is invalid places nothing, and placement stays on.
            game.Execute("point House");
            game.Execute("click");
            Assert.True(Placing());

            // The ghost snaps to the grid at (6, 0, 4), which is free, so it switches to the valid
            // transparent material.
            game.Execute("point 6.7 3.2");
            Assert.Equal(new Vector3(6f, 0f, 4f), ghost.transform.position);
            Assert.Same(GlobalGameData.Tuning.ValidPlacementTransparent, MaterialOf(ghost.gameObject));
            game.Execute("press R");
            // R turns the ghost 90 degrees about y; the check is precise to three decimals.
            Assert.Equal(90f, ghost.transform.eulerAngles.y, 3);
            game.Execute("click");

            // Placing ends build state and hides the grid projector, and the ghost object is
            // destroyed; the building found next is a new object with the same name.
            Assert.False(Placing() || Services.UI.GridProjector.activeSelf || ghost);
            BuildingComponent house = Building("House(Clone)");
            Assert.Equal(new Vector3(6f, 0f, 4f), house.transform.position);
            Assert.Equal(90f, house.transform.eulerAngles.y, 3);
            Assert.True(house.CanBeConstructed && Unbuilt(house.BuildOrder[0]));
            // A house costs 8 wood and 2 stone, and both are taken at placement, before any
            // construction happens.
            Assert.Equal(new[] { wood - 8, stone - 2 }, new[] { Count(Item.WOOD), Count(Item.STONE) });
            var queue = GameDriver.Find("Ada").GetComponent<InteractionQueueComponent>();
            // The selected character, Ada, is sent to build: her current interaction becomes
            // ConstructBuilding, aimed at the new house.
            StepUntil(game, () => queue.CurrentVisibleInteraction?.InteractionDefinition is ConstructBuilding, 1000);
            Assert.Same(house.gameObject, queue.CurrentVisibleInteraction.Target);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void BuildPanel_EscapeOrRightClickCancels_AndAShortInventoryPlacesNothing()
        {
            using GameDriver game = LevelWithAda();
            int wood = Count(Item.WOOD);
            // Each way of cancelling must leave build state without opening the escape menu, and
            // each cancelled placement costs nothing.
            foreach (string cancel in new[] { "press Escape", "rclick" })
            {
                game.Execute("point " + Storage);
                game.Execute("click");
                game.Execute("point 6 4");
                Assert.True(Placing());
                game.Execute(cancel);
                Assert.False(Placing() || GameDriver.Find("EscapeMenu", true));
            }
            Assert.Equal(wood, Count(Item.WOOD));

            // Stone spent while the ghost is out: nothing is placed and no wood is taken.
            game.Execute("point " + House);
            game.Execute("click");
            game.Execute("point -6 6");
            // All stone is removed while the ghost is out. The click then places nothing,
            // placement stays on, and the only House(Clone) is the ghost itself.
            Services.InventoryManager.RemoveItemType(Item.STONE, Count(Item.STONE));
            game.Execute("click");
            Assert.True(Placing());
            Assert.Equal(wood, Count(Item.WOOD));
            Assert.Single(FindAll<BuildingComponent>(), b => b.name == "House(Clone)");

            game.Execute("press Escape");
            // Once stone is short, the house button is not interactable, so clicking it does not
            // enter placement.
            Assert.False(GameDriver.Find(House, true).GetComponent<BuildableItemButton>().ButtonComponent.interactable);
            game.Execute("point " + House);
            game.Execute("click");
            Assert.False(Placing());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Construction_RevealsPieces_ThenInstallsFurnitureRegistersOpensContainersAndRaisesPopularity()
        {
            using GameDriver game = LevelWithAda();
            Place(game, House, "6 4", true);
            BuildingComponent house = Building("House(Clone)");
            // Buildings are counted by their catalog's asset path. The count is already 1 after
            // placement and reaches 2 only on completion, so the level already has one house and a
            // new one is counted when it is finished.
            string houses = house.GetComponent<CatalogReferenceComponent>().Catalog.GetAssetPath();
            Assert.Equal(1, Services.InventoryManager.GetBuildingCount(houses));

            bool wallsBeforeRoof = false;
            float popularity = 0f;
            game.FrameTime = 0.25f;
            // Popularity is read before every step, so when the loop ends it holds the value from
            // just before the step that completed the house.
            for (int frame = 0; frame < 1000 && !house.IsBuildingComplete(); frame++)
            {
                popularity = Services.Town.Popularity;
                game.Step(1);
                // Holds if, at some step, piece 0 was built while piece 1 was not, which shows
                // that pieces appear in BuildOrder order.
                wallsBeforeRoof |= !Unbuilt(house.BuildOrder[0]) && Unbuilt(house.BuildOrder[1]);
            }
            Assert.True(wallsBeforeRoof && !Unbuilt(house.BuildOrder[1]));
            // Completing a house adds 10 + 2 popularity in a single step.
            Assert.Equal(popularity + 10 + 2, Services.Town.Popularity);
            Assert.Equal(2, Services.InventoryManager.GetBuildingCount(houses));
            // The bed is installed as a child of the house. The house stands at (6, 0, 4) and is
            // turned 90 degrees, so the bed ends up at (9, 0, 4).
            Assert.Equal(new Vector3(9f, 0f, 4f), house.transform.Cast<Transform>().Single(c => c.name == "Bed(Clone)").position);

            // More work on a finished building changes nothing.
            popularity = Services.Town.Popularity;
            house.IncrementProgress(50f);
            Assert.Equal(popularity, Services.Town.Popularity);
            Assert.Single(house.transform.Cast<Transform>(), c => c.name == "Bed(Clone)");
            // A building taken off the register takes back the popularity it added.
            Services.InventoryManager.RemoveBuilding(house);
            Assert.Equal(popularity - 10 - 2, Services.Town.Popularity);
            Assert.Equal(1, Services.InventoryManager.GetBuildingCount(houses));

            // The storage's ContainerComponent stays disabled until construction is complete; it
            // is then enabled and listed among the inventory's containers.
            Place(game, Storage, "-6 6");
            BuildingComponent storage = Building("Storage(Clone)");
            Assert.False(storage.GetComponent<ContainerComponent>().enabled);
            StepUntil(game, storage.IsBuildingComplete, 1000);
            Assert.True(storage.GetComponent<ContainerComponent>().enabled);
            Assert.Contains(storage.gameObject, Services.InventoryManager.GetContainers());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Construction_AnUnfinishedBuildingIsRestoredUnfinished_AndPopularityIsNotCountedAgain()
        {
            float popularity;
            // The first game saves right after placing, before any construction, so the save holds
            // a building with no progress.
            using (GameDriver game = LevelWithAda())
            {
                Place(game, Storage, "6 4");
                popularity = Services.Town.Popularity;
                game.Execute("menu GlobalGameData Save Game");
            }
            using (GameDriver game = Title())
            {
                // Slot 1 is deleted right after it is loaded, so the loaded state is what is
                // checked and no slot is left behind.
                game.Execute("load 1");
                game.Execute("delete 1");
                BuildingComponent storage = Building("Storage(Clone)");
                Assert.True(storage.CanBeConstructed && !storage.IsBuildingComplete() && Unbuilt(storage.BuildOrder[0]));
                Assert.False(storage.GetComponent<ContainerComponent>().enabled);
                // Popularity is the same as before the save, so loading the unfinished storage
                // adds nothing.
                Assert.Equal(popularity, Services.Town.Popularity);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void LearnRecipe_ClickingALearnableRecipeQueuesTheStudy_UntilTheRecipeIsKnown()
        {
            using GameDriver game = LevelWithAda();
            var profession = GameDriver.Find("Ada").GetComponent<ProfessionComponent>().CurrentProfession;
            var queue = GameDriver.Find("Ada").GetComponent<InteractionQueueComponent>();
            BuildableItemButton shop = GameDriver.Find(Shop, true).GetComponent<BuildableItemButton>();
            RecipeComponent recipe = Building("Shop").GetComponent<CatalogReferenceComponent>().Catalog.GetComponent<RecipeComponent>();
            // The shop button's overlay is shown while Ada's profession does not know the shop's
            // recipe.
            Assert.True(shop.Overlay.gameObject.activeSelf && !profession.KnowsRecipe(recipe));
            // No one starts a chat with Ada, and one going on ends first: a listener keeps listening
            // until the speaker is done, which would hold the study back.
            Quiet();
            StepUntil(game, () => !(queue.CurrentVisibleInteraction?.InteractionDefinition is SocialA or SocialB), 1000);

            // Clicking a button for an unknown but learnable recipe does not enter placement; it
            // queues the tuning's LearnRecipe interaction instead.
            game.Execute("point " + Shop);
            game.Execute("click");
            Assert.False(Placing());
            Assert.True(queue.HasInteraction(GlobalGameData.Tuning.LearnRecipe));
            // Elapsed game ticks are divided by ticks per minute, and the range gives room around
            // 115.2 minutes for the half-second frames.
            long start = Services.DateTime.GameTicksElapsed;
            game.FrameTime = 0.5f;
            StepUntil(game, () => profession.KnowsRecipe(recipe), 1000);

            // 120 minutes at INTELLECT 4: 120 * 0.96.
            Assert.InRange((Services.DateTime.GameTicksElapsed - start) / (float)TimeConstants.kMillisecondsPerMinute, 115f, 135f);
            // One more step lets the overlay and the queue catch up with the learned recipe.
            game.Step(1);
            Assert.False(shop.Overlay.gameObject.activeSelf || queue.HasInteraction(GlobalGameData.Tuning.LearnRecipe));
            // The pointer is still on the shop button, so this click now starts placement.
            game.Execute("click");
            Assert.True(Placing());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void WallsToggle_ShowsAndHidesTheInteriorOfBuildings()
        {
            using GameDriver game = Level();
            BuildingComponent storage = Building("Storage");
            game.Execute("point WallsUpToggle");
            game.Execute("click");
            Assert.False(Services.UI.WallsUp);
            // With walls down, piece 0 only casts shadows, piece 1 still renders normally, and the
            // building moves to the IgnoreRaycast layer.
            Assert.Equal(ShadowCastingMode.ShadowsOnly, storage.BuildOrder[0].GetComponent<MeshRenderer>().shadowCastingMode);
            Assert.Equal(ShadowCastingMode.On, storage.BuildOrder[1].GetComponent<MeshRenderer>().shadowCastingMode);
            Assert.Equal(Utils.Layers.IgnoreRaycast, storage.gameObject.layer);
            // A building with its walls down is still in the way of a new one.
            game.Execute("point CharacterButton_0");
            game.Execute("click");
            // The spot 10, -8 is taken, so the click leaves placement on and only the ghost
            // exists.
            Place(game, House, "10 -8");
            Assert.True(Placing());
            Assert.Single(FindAll<BuildingComponent>(), b => b.name == "House(Clone)");
            game.Execute("press Escape");

            game.Execute("point WallsUpToggle");
            game.Execute("click");
            Assert.True(Services.UI.WallsUp);
            Assert.Equal(ShadowCastingMode.On, storage.BuildOrder[0].GetComponent<MeshRenderer>().shadowCastingMode);
            Assert.Equal(Utils.Layers.GameObject, storage.gameObject.layer);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Popularity_IsClamped_FiresItsEventEachChange_AndFollowsMoodBands()
        {
            using GameDriver game = Level();
            EventCounter counter = new GameObject("Counter").AddComponent<EventCounter>();
            Services.EventsManager.AddListener(GlobalEventType.kPopularityChanged, counter.gameObject);
            // The first change clamps popularity to MaxPopularity, and +1 at the maximum stays
            // there.
            foreach (float change in new[] { 1000f, 1f })
            {
                Services.Town.ChangePopularity(change);
                Assert.Equal(Services.Town.MaxPopularity, Services.Town.Popularity);
            }
            Services.Town.ChangePopularity(-1000f);
            Assert.Equal(0f, Services.Town.Popularity);
            // The listener saw 3 events for 3 calls, so the event fires even when a clamped change
            // leaves the value where it was.
            Assert.Equal(3, counter.Count);

            // Moods at or beyond ±85 give ±1, those from ±50 to ±84 give ±0.5, and 0 gives 0.
            Assert.Equal(new[] { -1f, -1f, -0.5f, -0.5f, 0f, 0.5f, 0.5f, 1f, 1f },
                new[] { -90, -85, -84, -50, 0, 50, 84, 85, 90 }.Select(GlobalGameData.Tuning.GetPopularityChangeForMood));
        }
    }
}
