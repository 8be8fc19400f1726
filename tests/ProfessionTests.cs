// Professions, apprentices and socials.
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets.Dialog;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestGame;
using Priority = Assets.Scripts.Interactions.Interaction.InteractionPriority;

namespace Game.Tests
{
    /// <summary>
    /// Helpers find characters by the name of their profession tuning and queue interactions
    /// directly; each test then checks what the profession and social rules allow.
    /// </summary>
    public class ProfessionTests
    {
        /// <summary>
        /// Returns every character whose current profession tuning has this name, in the order
        /// FindAll gives; tests index villagers [0] and [1], so the level needs at least two.
        /// </summary>
        private static GameObject[] With(string profession)
        {
            return FindAll<ProfessionComponent>().Where(p => p.CurrentProfession.Tuning.name == profession).Select(p => p.gameObject).ToArray();
        }

        /// <summary>
        /// Reads the current instance on every call, since a profession change replaces it and a
        /// value kept from before would be stale.
        /// </summary>
        private static ProfessionInstanceData Prof(GameObject character) => character.GetComponent<ProfessionComponent>().CurrentProfession;

        /// <summary>
        /// First throws if the target offers no interaction of type T.
        /// </summary>
        private static T Def<T>(GameObject target) where T : InteractionDefinition => target.GetComponent<InteractionProviderComponent>().Interactions.OfType<T>().First();

        // What a radial menu item does when clicked: queue the chosen interaction for the selected actor.
        private static void Order<T>(GameObject actor, GameObject target) where T : InteractionDefinition
        {
            new InteractionDefData(Def<T>(target), new InteractionData(actor, target, Priority.USER_DIRECTED)).QueueInteractionOnData();
        }

        /// <summary>
        /// The point command is given the character's FullName, then a click selects it.
        /// </summary>
        private static void Select(GameDriver game, GameObject character)
        {
            game.Execute("point " + character.GetComponent<CharacterDescriptionComponent>().FullName);
            game.Execute("click");
        }

        /// <summary>
        /// Buffs are matched by the name of their definition asset.
        /// </summary>
        private static bool HasBuff(GameObject character, string buff) => character.GetComponent<BuffComponent>().Buffs.Any(b => b.Definition.name == buff);

        [Fact]
        public void Chat_TheActorWalksUpAndBothGetTheChatBuff_OrderedOrAutonomous()
        {
            using GameDriver game = Level();
            GameObject ada = GameDriver.Find("Ada");
            GameObject apprentice = With("ArchitectApprentice").Single();
            GameObject campfire = GameDriver.Find("Campfire");
            GameObject[] villagers = With("Villager");
            // No one else chats the four up, and after their chats they stay where they are.
            Quiet();
            // A need sends two villagers to sit by the fire, which a chat may interrupt (eating may not).
            foreach (GameObject sitter in new[] { villagers[0], villagers[1] })
            {
                // FULFILL_NEEDS priority makes this as if autonomy had chosen the fire.
                new InteractionDefData(Def<ViewObject>(campfire), new InteractionData(sitter, campfire, Priority.FULFILL_NEEDS)).QueueInteractionOnData();
            }
            game.Execute("wait 2");

            Order<Chat>(apprentice, villagers[0]);
            // As autonomy queues it: its Test fails once the listener responds, which must not stop it.
            new InteractionDefData(Def<Chat>(villagers[1]), new InteractionData(ada, villagers[1], Priority.FULFILL_NEEDS)).QueueInteractionOnData();
            game.Execute("wait 6");

            // All four characters, both actors and both targets, are expected to hold GoodChat
            // after six seconds.
            Assert.All(new[] { apprentice, villagers[0], ada, villagers[1] }, character => Assert.True(HasBuff(character, "GoodChat")));
            // Ada walked up to her listener and stayed within five units.
            Assert.True(Vector3.Distance(ada.transform.position, villagers[1].transform.position) < 5f);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Apprentice_TheMasterRecruitsAVillagerUpToItsLevel()
        {
            using GameDriver game = Level();
            GameObject ada = GameDriver.Find("Ada");
            GameObject[] villagers = With("Villager");
            // Ada starts as a master with one apprentice.
            Assert.Equal(1, Prof(ada).GetNumApprentices());

            Order<AskToBecomeApprentice>(ada, villagers[0]);
            game.Execute("wait 1");

            Assert.Equal("ArchitectApprentice", Prof(villagers[0]).Tuning.name);
            // The new apprentice records Ada's object id as its master.
            Assert.Equal(Utils.GetObjectId(ada), Prof(villagers[0]).MasterId);
            Assert.Equal(2, Prof(ada).GetNumApprentices());
            // Level 2: two apprentices at most.
            Assert.False(Def<AskToBecomeApprentice>(villagers[1]).Test(ada, villagers[1], false));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Apprentice_SpawnedLinkedToItsMasterFollowsWhenFarAway()
        {
            using GameDriver game = Level();
            GameObject ada = GameDriver.Find("Ada");
            GameObject apprentice = With("ArchitectApprentice").Single();
            Assert.Equal(Utils.GetObjectId(ada), Prof(apprentice).MasterId);

            // With Ada's queue disabled she stays 25 units away, so only the apprentice can close
            // the gap.
            ada.GetComponent<InteractionQueueComponent>().enabled = false;
            ada.transform.position = apprentice.transform.position + new Vector3(0f, 0f, 25f);
            game.Execute("wait 15");

            // After 15 seconds the apprentice has followed to within 20 units.
            Assert.True(Vector3.Distance(ada.transform.position, apprentice.transform.position) < 20f);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void ChangeProfession_TheInfoPanelButtonSpendsTheTokenOnTheCharacter()
        {
            using GameDriver game = Level();
            GameObject ada = GameDriver.Find("Ada");
            GameObject apprentice = With("ArchitectApprentice").Single();
            CatalogData token = Services.Catalog.GetCatalogFromPath("SquireToken");
            Select(game, ada);

            game.Execute("point ChangeProfessionButton");
            game.Execute("click");
            // Find with true also reaches the dialog row; the token is offered under its shown
            // name.
            Assert.Equal("Squire's badge", GameDriver.Find("ItemRow(Clone)", true).GetComponent<ItemDialogRow>().NameText.text);
            game.Execute("point AcceptButton");
            game.Execute("click");
            game.Execute("wait 2");

            Assert.Equal("Squire", Prof(ada).Tuning.name);
            // Changing profession used up the only token.
            Assert.Equal(0, Services.InventoryManager.GetCount(token));
            // Leaving the architect profession released the apprentice.
            Assert.Equal(ObjectManager.kInvalidObjectId, Prof(apprentice).MasterId);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Professions_LevelsCarryOverflowStopAtTheCapAndSwitchingBackRestoresProgress()
        {
            using GameDriver game = Level();
            GameObject villager = With("Villager")[0];
            ProfessionComponent profession = villager.GetComponent<ProfessionComponent>();
            ProfessionDefinition villagerDef = Prof(villager).Tuning;
            ProfessionDefinition squire = Prof(With("Squire")[0]).Tuning;

            // Two gains of 60 make 120; one level is reached and 20 remains, so overflow carries
            // over: 120 minus 100 for the level leaves 20, with one stat point earned.
            profession.GainExperience(60f);
            profession.GainExperience(60f);
            Assert.Equal(1, Prof(villager).Level);
            Assert.Equal(20f, profession.CurrentExperience);
            Assert.Equal(1, profession.StatPointsAvailable);

            // Villager, Squire, Villager, Squire: each return finds the profession as it was left.
            ProfessionInstanceData villagerData = Prof(villager);
            profession.RequestChangeToProfession(squire);
            ProfessionInstanceData squireData = Prof(villager);
            profession.RequestChangeToProfession(villagerDef);
            profession.RequestChangeToProfession(squire);
            // Assert.Same proves the earlier Squire instance is reused, not rebuilt.
            Assert.Same(squireData, Prof(villager));
            profession.RequestChangeToProfession(villagerDef);
            Assert.Same(villagerData, Prof(villager));
            Assert.Equal(0f, profession.CurrentExperience);

            // From level 1, two calls reach level 3 and the third adds nothing at the cap, so the
            // stat points go from 1 to 3.
            profession.LevelUp();
            profession.LevelUp();
            profession.LevelUp();
            Assert.Equal(3, Prof(villager).Level);
            // At the cap the experience needed for a next level is reported as -1.
            Assert.Equal(-1, profession.GetExperienceTillNextLevel());
            // Experience gained at the cap is not stored and earns no stat points.
            profession.GainExperience(500f);
            Assert.Equal(0f, profession.CurrentExperience);
            Assert.Equal(3, profession.StatPointsAvailable);

            // The bandit's profession earns nothing.
            ProfessionComponent bandit = GameDriver.Find("Bandit").GetComponent<ProfessionComponent>();
            bandit.GainExperience(500f);
            // The bandit's profession stays at level 0 after 500 experience.
            Assert.Equal(0, bandit.CurrentProfession.Level);

            // Recipes with no study time come with the level that knows them; timed ones do not.
            GameObject apprentice = With("ArchitectApprentice").Single();
            RecipeComponent house = Services.Catalog.GetCatalogFromPath("House").GetComponent<RecipeComponent>();
            RecipeComponent shop = Services.Catalog.GetCatalogFromPath("Shop").GetComponent<RecipeComponent>();
            Assert.False(Prof(apprentice).KnowsRecipe(house));
            // Runs the Level Up entry of the apprentice's radial menu, found by the apprentice's
            // full name.
            game.Execute("menu " + apprentice.GetComponent<CharacterDescriptionComponent>().FullName + " Level Up");
            Assert.True(Prof(apprentice).KnowsRecipe(house));
            // Ada does not know the shop, a recipe that needs study time.
            Assert.False(Prof(GameDriver.Find("Ada")).KnowsRecipe(shop));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Socials_AreRefusedWhereTheRulesForbidThem()
        {
            using GameDriver game = Level();
            GameObject ada = GameDriver.Find("Ada");
            GameObject apprentice = With("ArchitectApprentice").Single();
            GameObject squire = With("Squire")[0];
            GameObject[] villagers = With("Villager");
            GameObject bandit = GameDriver.Find("Bandit");
            // Definitions come from Ada's provider, but Test takes any actor and target, so one
            // definition checks every pairing below.
            Chat chat = Def<Chat>(ada);
            AskToBecomeApprentice ask = Def<AskToBecomeApprentice>(ada);
            ApprenticeHelpMaster help = Def<ApprenticeHelpMaster>(ada);

            // A character cannot chat with itself, nor with the bandit.
            Assert.False(chat.Test(ada, ada, false));
            Assert.False(chat.Test(ada, bandit, false));
            // Autonomy asks only an idle or interruptible target, and only while the actor lacks the chat's buff.
            villagers[0].GetComponent<InteractionQueueComponent>().enabled = false;
            Assert.True(chat.Test(ada, villagers[0], true));
            // Once Ada holds the chat's own buff, the autonomous Test fails, while a user-directed
            // one still passes.
            ada.GetComponent<BuffComponent>().AddBuff(chat.Tuning.BuffAdditions[0].Buff);
            Assert.False(chat.Test(ada, villagers[0], true));
            Assert.True(chat.Test(ada, villagers[0], false));

            // Asking is refused toward oneself or a squire, and from a villager or an apprentice;
            // only Ada, a master with room, asking a villager passes.
            Assert.False(ask.Test(ada, ada, false));
            Assert.False(ask.Test(ada, squire, false));
            Assert.False(ask.Test(villagers[0], villagers[1], false));
            Assert.False(ask.Test(apprentice, villagers[1], false));
            Assert.True(ask.Test(ada, villagers[1], false));

            // Helping a master is refused from a villager and from an apprentice acting on itself.
            Assert.False(help.Test(villagers[0], villagers[0], true));
            Assert.False(help.Test(apprentice, apprentice, true));

            // The target stops being a villager before it answers: nothing changes.
            Order<AskToBecomeApprentice>(ada, villagers[1]);
            // The target changes profession right after the order is queued, before the request
            // can be answered.
            villagers[1].GetComponent<ProfessionComponent>().RequestChangeToProfession(Prof(squire).Tuning);
            game.Execute("wait 3");
            Assert.Equal("Squire", Prof(villagers[1]).Tuning.name);
            Assert.Equal(ObjectManager.kInvalidObjectId, Prof(villagers[1]).MasterId);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void ChangeProfession_ATokenOfTheHeldProfessionIsKeptAndNoTokenOffersNothing()
        {
            using GameDriver game = Level();
            GameObject squire = With("Squire")[0];
            CatalogData token = Services.Catalog.GetCatalogFromPath("SquireToken");
            Select(game, squire);
            game.Execute("point ChangeProfessionButton");
            game.Execute("click");
            game.Execute("point AcceptButton");
            game.Execute("click");
            game.Execute("wait 2");
            // Changing to the profession already held leaves it as it was and keeps the token.
            Assert.Equal("Squire", Prof(squire).Tuning.name);
            Assert.Equal(1, Services.InventoryManager.GetCount(token));

            Services.InventoryManager.RemoveOne(token.GetComponent<ProfessionTokenItemComponent>());
            game.Execute("point ChangeProfessionButton");
            game.Execute("click");
            // With no token in the inventory the dialog shows no rows and the accept button cannot
            // be pressed.
            Assert.Null(GameDriver.Find("ItemRow(Clone)", true));
            Assert.False(GameDriver.Find("AcceptButton", true).GetComponent<Button>().interactable);
            // Builds the interaction directly, passing over the dialog, to check that the queue
            // also refuses it.
            var interaction = (ChangeProfession.ChangeProfessionInteraction)GlobalGameData.Tuning.ChangeProfession.CreateAndSetupInstance(new InteractionData(squire, squire, Priority.USER_DIRECTED));
            interaction.TokenType = token.GetComponent<ProfessionTokenItemComponent>();
            Assert.False(squire.GetComponent<InteractionQueueComponent>().Add(interaction));
            Assert.Empty(game.Errors);
        }
    }
}
