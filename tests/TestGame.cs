// Shared test helper: the game started and driven through the example host's commands.
using System.IO;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.UI.Widgets;
using Example;
using UnityEngine;

namespace Game.Tests
{
    public static class TestGame
    {
        /// <summary>The game at its title screen; frames of 0.1 s keep the tests short.</summary>
        public static GameDriver Title()
        {
            var game = new GameDriver(TextWriter.Null) { FrameTime = 0.1f };
            game.Start();
            return game;
        }

        /// <summary>The level, entered from the title screen as a player does: point at its button and click.</summary>
        public static GameDriver Level()
        {
            GameDriver game = Title();
            game.Execute("point " + Find<LevelDefinition>().name);
            game.Execute("click");
            game.Step(2);
            return game;
        }

        /// <summary>The characters (but those given) look for nothing around them to do, so on their own they approach no one.</summary>
        public static void Quiet(params GameObject[] except)
        {
            foreach (AutonomyComponent autonomy in FindAll<AutonomyComponent>().Where(autonomy => !except.Contains(autonomy.gameObject)))
            {
                autonomy.AutonomyPingRadius = 0f;
            }
        }

        /// <summary>Steps one frame at a time until done holds, for at most the given frames, and asserts that it did.</summary>
        public static void StepUntil(GameDriver game, System.Func<bool> done, int frames)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                game.Step(1);
            }
            Xunit.Assert.True(done());
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static T[] FindAll<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>();
        }
    }
}
