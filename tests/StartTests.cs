// The start: the level select screen and the start of a level.
using System.Linq;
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
            // The screen and a level entry are found before any pointing, so the panel's starting
            // state can be checked.
            LevelSelectScreen screen = Find<LevelSelectScreen>();
            LevelDefinition level = Find<LevelDefinition>();
            // The info panel stays hidden until a level is pointed at.
            Assert.False(screen.LevelInfoPanel.activeSelf);

            // Pointing at the level's object shows the panel with that level's localized name as
            // its title.
            game.Execute("point " + level.name);
            Assert.True(screen.LevelInfoPanel.activeSelf);
            Assert.Equal(level.LocalizedName, screen.LevelTitleText.text);

            game.Execute("click");
            // One more frame runs after the click, and then the scene change is checked.
            game.Step(1);
            // The active scene is the level's scene. Its ServiceInitScript exists, and the level
            // select screen is gone.
            Assert.Equal(level.SceneNameToLoad, GameDriver.SceneName());
            Assert.NotNull(Find<ServiceInitScript>());
            Assert.Null(Find<LevelSelectScreen>());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelStart_EveryServiceStartRunsBeforeTheOtherObjectsStart()
        {
            using GameDriver game = Level();
            // Every ServiceStart ran before the other objects' Start: the objectives panel lists the tracked objectives.
            Assert.Equal(Services.Objectives.LevelObjectives.Length, Services.Objectives.GetObjectives().Count());
            // The panel must hold one list item per level objective. That count holds only if the
            // objectives were tracked before the panel filled itself.
            Assert.Equal(Services.Objectives.LevelObjectives.Length, FindAll<ObjectiveListItem>().Length);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelStart_SpawnPointsBecomeCharactersWithMotivesStatsAndProfessions()
        {
            using GameDriver game = Level();
            CharacterDescriptionComponent[] characters = FindAll<CharacterDescriptionComponent>();

            // No spawn point is left, because each one became a character.
            Assert.Empty(FindAll<CharacterSpawnPoint>());
            // More than one character is required, so the checks for differing factions and
            // professions below mean something.
            Assert.True(characters.Length > 1);
            Assert.All(characters, character =>
            {
                Assert.False(string.IsNullOrEmpty(character.FullName));
                Assert.NotEmpty(character.GetComponent<MotiveComponent>().GetMotiveTypes());
                Assert.True(character.GetComponent<StatisticComponent>().HasStat(StatisticComponent.StatType.STRENGTH));
                Assert.NotNull(character.GetComponent<ProfessionComponent>().CurrentProfession);
                // The character manager maps each character's ObjectId back to the very same
                // GameObject.
                Assert.Same(character.gameObject, Services.CharacterManager.GetCharacter(character.GetComponent<ObjectIdComponent>().Id));
            });
            // The spawned characters must span at least two factions and at least two profession
            // types.
            Assert.True(characters.Select(character => character.Faction).Distinct().Count() > 1);
            Assert.True(characters.Select(character => character.GetComponent<ProfessionComponent>().CurrentProfessionType).Distinct().Count() > 1);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelStart_CharactersStartActingOnTheirOwn()
        {
            using GameDriver game = Level();
            game.Execute("wait 10");
            // After ten seconds with no command given, at least one character shows a current
            // interaction.
            Assert.Contains(FindAll<InteractionQueueComponent>(), queue => queue.CurrentVisibleInteraction != null);
        }
    }
}
