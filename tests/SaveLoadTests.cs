// Save and load: the pause menu's Save button, loading a save from the title screen and resuming
// its level, in memory after a game over, and the farm's growth alarm.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.LevelInitialization;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Example;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class SaveLoadTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor runs before each one. It
        /// deletes the whole save directory, so each test sees only the saves it writes itself.
        /// That lets Single() succeed and lets "load 1" pick the test's own save.
        /// </summary>
        public SaveLoadTests()
        {
            // Directory.Delete throws when the path does not exist, hence the check before the
            // recursive delete.
            if (Directory.Exists(Constants.GetFullSaveGameDirectoryPath()))
            {
                Directory.Delete(Constants.GetFullSaveGameDirectoryPath(), true);
            }
        }

        [Fact]
        public void Save_PauseMenuSaveButtonWritesTheMetadataAndTheLevelFile()
        {
            using GameDriver game = Level();
            // The level runs for a few seconds before the save, so the save is not taken at the
            // very first frame.
            game.Execute("wait 5");
            // Escape opens the pause menu, and SaveGameButton is pointed at and clicked there.
            game.Execute("press Escape");
            game.Execute("point SaveGameButton");
            game.Execute("click");

            // Single throws unless exactly one save exists. This works only because the
            // constructor emptied the directory.
            var save = GlobalGameData.Instance.GetAllSaveFiles().Single();
            Assert.Equal("Level1", save.CurrentlyActiveLevelName);
            string folder = Path.Combine(Constants.GetFullSaveGameDirectoryPath(), save.FolderName);
            // The sorted file names must be exactly these two, so any extra or missing file in the
            // save folder fails the test.
            Assert.Equal(new[] { "Level1.lvl", "metadata.bin" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Empty(game.Errors);

            // A save into the same folder that fails on the disk keeps the earlier save's files.
            File.Delete(Path.Combine(folder, "metadata.bin"));
            // A directory now stands at the metadata file's path, so writing that file must fail.
            // The save that follows must report exactly one error and stop there.
            Directory.CreateDirectory(Path.Combine(folder, "metadata.bin"));
            game.Execute("menu GlobalGameData Save Game");
            Assert.Single(game.Errors);
            // The level file from the earlier successful save is still there after the failed
            // save.
            Assert.True(File.Exists(Path.Combine(folder, "Level1.lvl")));
        }

        [Fact]
        public void Load_TheBanditKeepsItsLeash()
        {
            // The leash center is read in the first game and compared after the load in the
            // second.
            Vector3 center;
            using (GameDriver game = Level())
            {
                GameObject bandit = GameDriver.Find("Bandit");
                center = bandit.GetComponent<LeashComponent>().GetLeashCenter();
                // With the agent off, the transform can be set directly. The bandit then stands 5
                // units along x from its leash center, so its saved position differs from the
                // center.
                bandit.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                bandit.transform.position = center + new Vector3(5f, 0f, 0f);
                // The menu command saves without going through the pause menu.
                game.Execute("menu GlobalGameData Save Game");
            }
            // The second game starts from the title screen. The save written above is the only
            // one, so "load 1" loads it.
            using (GameDriver game = Title())
            {
                game.Execute("load 1");
                LeashComponent leash = GameDriver.Find("Bandit").GetComponent<LeashComponent>();
                // After the load, the leash center is the saved center and not the bandit's moved
                // position.
                Assert.Equal(center, leash.GetLeashCenter());
                // A point one unit past the radius must lie outside the leash. For example, a
                // radius of 10 tests a point 11 units along x from the center.
                Assert.False(leash.IsWithinLeash(center + new Vector3(leash.LeashRadius + 1f, 0f, 0f)));
            }
        }

        [Fact]
        public void Load_TheTitleScreenResumesTheSavedLevelWithItsState()
        {
            (string, float)[] state;
            float popularity;
            Vector3 camera;
            using (GameDriver game = Level())
            {
                // Ten seconds of play give characters, stock and clock values that differ from a
                // fresh level.
                game.Execute("wait 10");
                // As Tab or a portrait's double click does: the camera moves over the farm.
                Services.UI.RequestCameraZoomToTarget(GameDriver.Find("Farm"));
                // The snapshot, popularity and camera position are read after Escape and just
                // before the click that saves.
                game.Execute("press Escape");
                state = State();
                popularity = Services.Town.Popularity;
                camera = Camera.main.transform.position;
                game.Execute("point SaveGameButton");
                game.Execute("click");
            }

            using (GameDriver game = Title())
            {
                // Very short frames keep the clock and positions from drifting far after the load,
                // before they are compared within AssertSameState's tolerance of 1.
                game.FrameTime = 0.001f;
                game.Execute("saves");
                game.Execute("load 1");
                // IsRestore is true only when the running level came from save data.
                Assert.True(Services.Persistence.IsRestore);
                // Both snapshots are sorted by key, so AssertSameState can compare them index by
                // index.
                AssertSameState(state, State());
                Assert.Equal(popularity, Services.Town.Popularity);
                // The camera must return to within 0.01 units of where the zoom left it.
                Assert.True(Vector3.Distance(camera, Camera.main.transform.position) < 0.01f);
                // The spawn points the save had used up are gone, and spawned no one twice.
                Assert.Empty(FindAll<CharacterSpawnPoint>());
                Assert.Empty(game.Errors);
                // Deleting the only save leaves the save list empty.
                game.Execute("delete 1");
                Assert.Empty(GlobalGameData.Instance.GetAllSaveFiles());
            }
        }

        [Fact]
        public void Load_TheSaveReplacesTheLevelsOfTheGamePlayedBefore()
        {
            using (GameDriver title = Title())
            {
                // This save is taken on the title screen, so it holds no level.
                title.Execute("menu GlobalGameData Save Game"); // a save that holds no level
            }
            // Two saves made within the same second would share a folder name. Sleeping just over
            // one second keeps them apart.
            System.Threading.Thread.Sleep(1100); // save folders are named by the second

            using GameDriver game = Level();
            game.Execute("wait 3");
            game.Execute("menu GlobalGameData Save Game");
            // After save 2 is loaded, clicking a level in the level select must start that level
            // fresh. IsRestore is false there, and no errors are raised.
            game.Execute("load 2");
            game.Execute("point " + Find<Assets.Scripts.UI.Widgets.LevelDefinition>().name);
            game.Execute("click");
            Assert.False(Services.Persistence.IsRestore);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void GameOver_ResumesTheLevelAsLastSaved_NotAsLeft()
        {
            using GameDriver game = Level();
            game.Execute("wait 3");
            (string, float)[] state = State();
            game.Execute("menu GlobalGameData Save Game");
            // Three more seconds change the state after the save. A match later shows that the
            // resumed level came from the save and not from the moment of the game over.
            game.Execute("wait 3");

            // The game over screen returns to the title screen, which resumes the level from the
            // data kept in memory.
            ServiceInitScript left = Find<ServiceInitScript>();
            Services.UI.TriggerGameOver("test");
            // The game over sequence runs for 19.9 seconds. After that, frames are made very short
            // so that stepping lands close to the moment of return.
            game.Execute("wait 19.9");
            game.FrameTime = 0.001f;
            // The loop steps up to 1000 short frames, until a ServiceInitScript exists and is a
            // different one from before the game over. The bound keeps the loop from running
            // forever if the level never comes back.
            for (int i = 0; i < 1000 && (Find<ServiceInitScript>() == null || Find<ServiceInitScript>() == left); i++)
            {
                game.Step(1);
            }
            // Two more frames run before anything is checked.
            game.Step(2);
            Assert.True(Services.Persistence.IsRestore);
            AssertSameState(state, State());
            // The bandit still holds the sword it had at the save.
            Assert.Contains(GameDriver.Find("Bandit").GetComponentsInChildren<CatalogReferenceComponent>(true), item => item.Catalog.name == "Sword");
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Load_AFarmWaitingOnGrowthGrowsAgain()
        {
            using (GameDriver game = Level())
            {
                FarmComponent farm = Find<FarmComponent>();
                // OnTend is called once for each plot child, which plants every plot.
                for (int plot = 0; plot < farm.Plots.childCount; plot++)
                {
                    farm.OnTend(null);
                }
                // Phase 0 is the state right after planting. The save then stores a farm that is
                // waiting on its growth alarm.
                Assert.Equal(0, farm.CurrentGrowthPhase);
                game.Execute("menu GlobalGameData Save Game");
            }

            using (GameDriver game = Title())
            {
                game.Execute("load 1");
                FarmComponent farm = Find<FarmComponent>();
                // The growth phase survives the load unchanged.
                Assert.Equal(0, farm.CurrentGrowthPhase);
                // Every plot shows its seedlings again.
                Assert.All(farm.Plots.Cast<Transform>(), plot => Assert.Equal(1, plot.childCount));
                // Growing to ripe takes 4 game hours, about 15 s.
                game.Execute("wait 16");
                Assert.Equal(1, farm.CurrentGrowthPhase);
                Assert.True(farm.CanBeTended);
            }
        }

        [Fact]
        public void LoadAndDelete_OfAMissingSaveDoNothing()
        {
            using GameDriver game = Title();
            // A null name and an unknown name both make LoadSaveFile return false.
            Assert.False(GlobalGameData.Instance.LoadSaveFile(null));
            Assert.False(GlobalGameData.Instance.LoadSaveFile("no_such_save"));
            // Deleting a missing or null save throws nothing, and the save list stays empty.
            GlobalGameData.Instance.DeleteSaveFile("no_such_save");
            GlobalGameData.Instance.DeleteSaveFile(null);
            Assert.Empty(GlobalGameData.Instance.GetAllSaveFiles());
        }

        /// <summary>
        /// What a save keeps, by name: each character's position, profession, experience and
        /// energy; the stock; the buildings; the clock (in game hours); the objectives.
        /// </summary>
        private static (string, float)[] State()
        {
            // Each character adds four keyed entries: x, z, its experience under a key that
            // includes its profession type, and its energy. Energy is 0 when the motive is absent.
            // A changed profession changes the key, so the key comparison in AssertSameState
            // catches it. Every inventory type adds its count, each building adds 1 or 0 for
            // completion, the clock adds elapsed ticks divided by milliseconds per hour, and the
            // objective count is added last.
            var state = FindAll<CharacterDescriptionComponent>().SelectMany(c =>
            {
                var profession = c.GetComponent<ProfessionComponent>();
                return new[]
                {
                    (c.FullName + " x", c.transform.position.x), (c.FullName + " z", c.transform.position.z),
                    (c.FullName + " " + profession.CurrentProfessionType, profession.CurrentExperience),
                    (c.FullName + " energy", c.GetComponent<MotiveComponent>().GetMotiveData(Motive.ENERGY)?.Value ?? 0f),
                };
            })
                .Concat(Enum.GetValues<InventoryItemType>().Select(type => (type.ToString(), (float)Services.InventoryManager.GetCount(type))))
                .Concat(FindAll<BuildingComponent>().Select(b => (b.name + " complete", b.IsBuildingComplete() ? 1f : 0f)))
                .Append(("hours", Services.DateTime.GameTicksElapsed / (float)TimeConstants.kMillisecondsPerHour))
                .Append(("objectives", Services.Objectives.GetObjectives().Count()));
            // Sorting by key lets two snapshots line up entry by entry, whatever order FindAll
            // returns.
            return state.OrderBy(entry => entry.Item1).ToArray();
        }

        private static void AssertSameState((string, float)[] expected, (string, float)[] actual)
        {
            // The keys must match exactly and in the same order. A character, building or
            // profession that is gained or lost fails here.
            Assert.Equal(expected.Select(entry => entry.Item1), actual.Select(entry => entry.Item1));
            // Each value may differ by at most 1. For example, 12.4 becoming 13.2 passes, while
            // 12.4 becoming 13.5 fails with the message "(Bandit x, 12.4) became 13.5".
            Assert.All(expected.Zip(actual), pair => Assert.True(Math.Abs(pair.First.Item2 - pair.Second.Item2) <= 1f, pair.First + " became " + pair.Second.Item2));
        }
    }
}
