// Issue 9, the start: the level select screen (J5) and the start of a level (J2, J4).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Components;
using Assets.Scripts.LevelInitialization;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets;
using Example;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void LevelSelect_PointingShowsTheLevelAndClickingLoadsIt()
        {
            using GameDriver game = Title();
            LevelSelectScreen screen = Find<LevelSelectScreen>();
            LevelDefinition level = Find<LevelDefinition>();
            Assert.False(screen.LevelInfoPanel.activeSelf);

            game.Execute("point " + level.name);
            Assert.True(screen.LevelInfoPanel.activeSelf);
            Assert.Equal(level.LocalizedName, screen.LevelTitleText.text);

            game.Execute("click");
            game.Step(1);
            Assert.Equal(level.SceneNameToLoad, GameDriver.SceneName());
            Assert.NotNull(Find<ServiceInitScript>());
            Assert.Null(Find<LevelSelectScreen>());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelSelect_ResumesTheActiveLevelOfALoadedSave()
        {
            string saves = Constants.GetFullSaveGameDirectoryPath();
            if (Directory.Exists(saves))
            {
                Directory.Delete(saves, true);
            }
            string[] names;
            using (GameDriver game = Level())
            {
                game.Execute("menu GlobalGameData Save Game");
                names = CharacterNames();
            }

            using (GameDriver game = Title())
            {
                Assert.Equal("TitleScreen", GameDriver.SceneName());
                game.Execute("load 1");
                Assert.Equal("Level1", GameDriver.SceneName());
                Assert.True(Services.Persistence.IsRestore);
                Assert.Equal(names, CharacterNames());
                game.Execute("delete 1");
                Assert.Empty(GlobalGameData.Instance.GetAllSaveFiles());
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void LevelStart_RunsEveryServiceInitThenEveryServiceStart_InServicesOrder()
        {
            using GameDriver game = Level();
            GameObject services = Find<ServiceInitScript>().gameObject;
            var order = (List<IService>)typeof(Services).GetField("sServiceOrder", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Type[] expected =
            {
                typeof(CatalogService), typeof(PersistenceService), typeof(DateTimeService), typeof(AlarmService),
                typeof(EventsManager), typeof(FogOfWarService), typeof(ObjectManager), typeof(AutonomySchedulerService),
                typeof(CharacterDescriptionManager), typeof(TownManager), typeof(InventoryManager), typeof(UIService), typeof(HighlightService),
                typeof(ThumbnailService), typeof(FactionManager), typeof(CombatManager), typeof(LocalizationService), typeof(ObjectiveManager),
            };
            Assert.Equal(expected, order.Select(service => service.GetType()));
            Assert.All(order, service => Assert.Same(services, ((Component)service).gameObject));

            // Every ServiceStart ran before the other objects' Start: the objectives panel lists the tracked objectives.
            Assert.Equal(Services.Objectives.LevelObjectives.Length, Services.Objectives.GetObjectives().Count());
            Assert.Equal(Services.Objectives.LevelObjectives.Length, FindAll<ObjectiveListItem>().Length);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelStart_SpawnPointsBecomeCharactersWithMotivesStatsAndProfessions()
        {
            using GameDriver game = Level();
            CharacterDescriptionComponent[] characters = FindAll<CharacterDescriptionComponent>();

            Assert.Empty(FindAll<CharacterSpawnPoint>());
            Assert.True(characters.Length > 1);
            Assert.All(characters, character =>
            {
                Assert.False(string.IsNullOrEmpty(character.FullName));
                Assert.NotEmpty(character.GetComponent<MotiveComponent>().GetMotiveTypes());
                Assert.True(character.GetComponent<StatisticComponent>().HasStat(StatisticComponent.StatType.STRENGTH));
                Assert.NotNull(character.GetComponent<ProfessionComponent>().CurrentProfession);
                Assert.Same(character.gameObject, Services.CharacterManager.GetCharacter(character.GetComponent<ObjectIdComponent>().Id));
            });
            Assert.True(characters.Select(character => character.Faction).Distinct().Count() > 1);
            Assert.True(characters.Select(character => character.GetComponent<ProfessionComponent>().CurrentProfessionType).Distinct().Count() > 1);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelStart_CharactersStartActingOnTheirOwn()
        {
            using GameDriver game = Level();
            game.Execute("wait 10");
            Assert.Contains(FindAll<InteractionQueueComponent>(), queue => queue.CurrentVisibleInteraction != null);
        }

        private static string[] CharacterNames()
        {
            return FindAll<CharacterDescriptionComponent>().Select(character => character.FullName).OrderBy(name => name).ToArray();
        }
    }
}
