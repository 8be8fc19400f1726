// Applicants and housing, the shop, farming and equipment.
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Components.Stats;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestGame;
using FactionType = Assets.Scripts.Service.FactionManager.FactionType;
using StatType = Assets.Scripts.Components.StatisticComponent.StatType;

namespace Game.Tests
{
    public class TownTests
    {
        static TownManager Town => Services.Town;
        static int Townsfolk() => Services.Factions.GetFactionMemberCount(FactionType.PLAYER);
        static int Count(InventoryItemType type) => Services.InventoryManager.GetCount(type);
        /// <summary>
        /// The description id leads to an ObjectId and then to the live object. This works only for
        /// a character that exists in the scene.
        /// </summary>
        static GameObject Applicant(int id) => Services.ObjectManager.GetObject(Services.CharacterManager.GetSimpleCharacterDescription(FactionType.PLAYER, id).ObjectId);
        static GameObject With(ProfessionType type) => FindAll<ProfessionComponent>().First(p => p.CurrentProfessionType == type).gameObject;
        static string Name(GameObject character) => character.GetComponent<CharacterDescriptionComponent>().FullName;
        /// <summary>
        /// This gives the first child's name without "(Clone)", or "-" for an empty plot.
        /// </summary>
        static string Shown(Transform plot) => plot.childCount == 0 ? "-" : plot.GetChild(0).name.Replace("(Clone)", "");
        /// <summary>
        /// GetChild(0) throws when the main hand slot is empty.
        /// </summary>
        static GameObject Held(GameObject character) => character.GetComponent<EquipmentHolderComponent>().MainHandSlot.GetChild(0).gameObject;
        static StatData Strength(GameObject character) => character.GetComponent<StatisticComponent>().GetStatData(StatType.STRENGTH);
        /// <summary>
        /// A fresh copy of the named object's catalog entry is created at (x, 0, z).
        /// </summary>
        static GameObject New(string like, float x, float z) => Services.Catalog.GetCatalog(GameDriver.Find(like)).CreateNewObject(true, null, new Vector3(x, 0f, z), Quaternion.identity);

        static string Ui(string name)
        {
            GameObject go = GameDriver.Find(name, true);
            // A NullReferenceException is thrown if the object has neither text component.
            return go.GetComponent<Text>() != null ? go.GetComponent<Text>().text : go.GetComponent<TMPro.TextMeshProUGUI>().text;
        }

        // The shop's goods lie within a unit of its spawn slot.
        static int Goods(string item)
        {
            // Goods count only the items within 1.1 units of decoration slot 0, so items elsewhere
            // in the level are not counted.
            Vector3 spot = GameDriver.Find("Shop").GetComponent<SlotComponent>().GetSlotWorldPosition(SlotComponent.SlotName.DECORATION_SLOT_0);
            return FindAll<CatalogReferenceComponent>().Count(c => c.Catalog.name == item && Vector3.Distance(c.transform.position, spot) < 1.1f);
        }

        static void Run(GameDriver game, params string[] commands)
        {
            foreach (string command in commands)
            {
                game.Execute(command);
            }
        }

        // The clock runs ten times faster for a while.
        static void Hours(GameDriver game, float hours)
        {
            // At 10000 game seconds per real second, one game hour takes 0.36 real seconds. For
            // example, 4.5 hours takes 1.62 seconds. The rate is set back to 1000 afterward, the
            // normal rate the other waits rely on.
            Services.DateTime.RealTimeToGameTimeMultiplier = 10000f;
            game.Wait(hours * 0.36f);
            Services.DateTime.RealTimeToGameTimeMultiplier = 1000f;
        }

        // Nobody else in town tends the farm or eats the harvest.
        static void OnlyInTown(GameObject keep)
        {
            foreach (CharacterDescriptionComponent character in FindAll<CharacterDescriptionComponent>())
            {
                // Only keep stays active, and passing null deactivates everyone.
                character.gameObject.SetActive(character.gameObject == keep);
            }
        }

        [Fact]
        public void Applicants_ArriveInTheAfternoon_AndOneAcceptedEntersAtTheEntranceAndGoesToTown()
        {
            using GameDriver game = Level();
            // Six townsfolk are present and the limit is 8.
            Assert.Equal("6/8", Ui("PopulationCount"));
            // 7.9 game hours bring exactly one applicant.
            Hours(game, 7.9f);
            int id = Assert.Single(Town.CurrentApplicants);
            Run(game, "point ShowApplicantsButton", "click");
            // The applicant panel shows that applicant's full name.
            Assert.Equal(Services.CharacterManager.GetSimpleCharacterDescription(FactionType.PLAYER, id).FullName, Ui("ApplicantNameText"));
            Run(game, "point AcceptApplicantButton", "click");

            GameObject newcomer = Applicant(id);
            Vector3 entrance = Town.EntranceExitPoint.position;
            Assert.True(Vector3.Distance(newcomer.transform.position, entrance) < 2f);
            // The newcomer's first interaction is to go to the nearest storage.
            Assert.IsType<GoToNearestStorage>(newcomer.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction.InteractionDefinition);
            Assert.Null(Find<AddNewCharacterDialog>());
            Assert.Empty(Town.CurrentApplicants);
            // Accepting the applicant raises the population to 7.
            Assert.Equal("7/8", Ui("PopulationCount"));
            game.Wait(5);
            // Within five seconds the newcomer has walked more than 5 units past the entrance in
            // x.
            Assert.True(newcomer.transform.position.x > entrance.x + 5f);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Applicants_FollowPopularity_ThreeAreShown_MadeUpOnesHaveNames_AndAFullTownTakesNoMore()
        {
            using GameDriver game = Level();
            // At the starting popularity, this timer adds no applicant. After popularity rises by
            // 100, the second timer adds two.
            Town.OnNewApplicantTimer1();
            Assert.Empty(Town.CurrentApplicants);
            Town.ChangePopularity(100f);
            Town.OnNewApplicantTimer2();
            Assert.Equal(2, Town.CurrentApplicants.Count);

            // Six townsfolk are left unused; the applicants past them are made up.
            Town.CurrentApplicants = Services.CharacterManager.GetUnusedSimpleCharacterDescriptions(FactionType.PLAYER, 9).Skip(5).ToList();
            int madeUp = Town.CurrentApplicants[1];
            Run(game, "point ShowApplicantsButton", "click");
            // Only three of the four applicants are shown.
            Assert.Equal(3, FindAll<SimpleCharacterDefinitionPanel>().Length);
            string name = Ui("ApplicantNameText#2");
            Run(game, "point AcceptApplicantButton#2", "click");
            // The accepted made-up applicant is created under the name its panel showed.
            Assert.Equal(name, Name(Applicant(madeUp)));

            // Accepting the first applicant brings the town to 8, the limit: 6 at the start, plus
            // the made-up one, plus this one.
            Town.AcceptTownApplicant(Town.CurrentApplicants[0]);
            game.Step(1);
            Assert.Equal(8, Townsfolk());
            Run(game, "point ShowApplicantsButton", "click");
            Button accept = GameDriver.Find("AcceptApplicantButton", true).GetComponent<Button>();
            // With the town full, the accept button is disabled and its tooltip gives the reason.
            Assert.False(accept.interactable);
            Assert.Equal("Not enough housing", accept.GetComponent<TooltipedUIElement>().LocalizedTooltip);
            // Accepting into a full town changes nothing. The count stays at 8, and two applicants
            // remain.
            Town.AcceptTownApplicant(Town.CurrentApplicants[0]);
            game.Step(1);
            Assert.Equal(8, Townsfolk());
            Assert.Equal(2, Town.CurrentApplicants.Count);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Housing_EachFinishedHouseRaisesThePopulationLimit_AndALoadCountsItAgain()
        {
            using (GameDriver game = Level())
            {
                Assert.Equal(8, Town.PopulationLimit);
                BuildingComponent house = New("House", 20f, -20f).GetComponent<BuildingComponent>();
                house.OnObjectPlaced();
                // Half progress leaves the limit at 8. Only the second 50 finishes the house and
                // lifts the limit to 16, so each house adds 8.
                house.IncrementProgress(50f);
                Assert.Equal(8, Town.PopulationLimit);
                house.IncrementProgress(50f);
                Assert.Equal("6/16", Ui("PopulationCount"));
                game.Execute("menu GlobalGameData Save Game");
            }
            using (GameDriver game = Title())
            {
                // After the load, the save is deleted, and the finished house counts toward the
                // limit again.
                Run(game, "load 1", "delete 1");
                Assert.True(Services.Persistence.IsRestore);
                Assert.Equal(16, Town.PopulationLimit);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void Shop_RightClickedWithSomeoneSelected_SellsWoodForGoldThatAppearsBesideIt()
        {
            using GameDriver game = Level();
            // Ada is selected, and a right click on the shop opens the trade dialog titled "Shop".
            Run(game, "point Ada", "click", "point Shop", "rclick");
            Assert.Equal("Shop", Ui("DialogTitle"));
            // Accepting the first row sells wood. Seven wood remain, and one Gold item appears at
            // the shop's slot.
            Run(game, "point ItemRow(Clone)", "click", "point AcceptButton", "click");
            Assert.Equal(7, Count(InventoryItemType.WOOD));
            Assert.Equal(1, Goods("Gold"));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Shop_TradesOnlyWhatTheInventoryPays_StaysOpenUntilClosed_AndIsShutWhileUnbuilt()
        {
            using GameDriver game = Level();
            Run(game, "point Ada", "click", "point Shop", "rclick");
            // The second row is tried three times. Afterward the inventory has no gold, four Food
            // items lie at the shop and the row is disabled, so a trade runs only while the
            // inventory can pay.
            for (int i = 0; i < 3; i++)
            {
                Run(game, "point ItemRow(Clone)#2", "click", "point AcceptButton", "click");
            }
            Assert.Equal(0, Count(InventoryItemType.GOLD));
            Assert.Equal(4, Goods("Food"));
            Assert.False(GameDriver.Find("ItemRow(Clone)#2", true).GetComponent<Button>().interactable);
            // The dialog stays open through the trades until its close button removes it.
            Run(game, "point CloseDialogButton", "click");
            Assert.Null(GameDriver.Find("DialogTitle", true));

            GameObject shop = GameDriver.Find("Shop"), unbuilt = New("Shop", 20f, 20f);
            // The new shop is placed but given no build progress, so its trade test fails while
            // the built shop's passes.
            unbuilt.GetComponent<BuildingComponent>().OnObjectPlaced();
            ShowShop trade = shop.GetComponent<InteractionProviderComponent>().Interactions.OfType<ShowShop>().First();
            Assert.True(trade.Test(GameDriver.Find("Ada"), shop));
            Assert.False(trade.Test(GameDriver.Find("Ada"), unbuilt));
        }

        [Fact]
        public void Farm_AVillagerPlantsIt_TheCropRipensByAlarm_AndTheHarvestIsFood()
        {
            using GameDriver game = Level();
            GameObject farmer = With(ProfessionType.Villager);
            // Only the farmer stays active, so nobody else tends the farm or eats the harvest.
            OnlyInTown(farmer);
            FarmComponent farm = Find<FarmComponent>();
            Run(game, "point " + Name(farmer), "click", "point Farm", "rclick");
            // The farm stops being tendable once every plot is planted.
            StepUntil(game, () => !farm.CanBeTended, 500);
            Assert.All(farm.Plots.Cast<Transform>(), plot => Assert.Equal("Seedlings", Shown(plot)));

            // 4.5 game hours pass the 4 hours of growth, so every plot shows ripe wheat.
            Hours(game, 4.5f);
            Assert.True(farm.CanBeTended);
            Assert.All(farm.Plots.Cast<Transform>(), plot => Assert.Equal("RipeWheat", Shown(plot)));
            int food = Count(InventoryItemType.FOOD);
            Run(game, "point Farm", "rclick");
            // Harvesting moves the phase off 1 and adds 8 food.
            StepUntil(game, () => farm.CurrentGrowthPhase != 1, 500);
            Assert.Equal(food + 8, Count(InventoryItemType.FOOD));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Farm_AnUnharvestedCropWithersAndIsCleared_AndAHarvestStopsTheWithering()
        {
            using GameDriver game = Level();
            // Every character is deactivated, and the test tends the plots itself through OnTend.
            OnlyInTown(null);
            FarmComponent farm = Find<FarmComponent>();
            Transform[] plots = farm.Plots.Cast<Transform>().ToArray();
            int food = Count(InventoryItemType.FOOD);
            // Each round tends every plot once, checking that the farm is tendable before each
            // tend. It then steps a frame and checks what each plot shows.
            void Round(string shown)
            {
                foreach (Transform plot in plots)
                {
                    Assert.True(farm.CanBeTended);
                    farm.OnTend(null);
                }
                game.Step(1);
                Assert.All(plots, plot => Assert.Equal(shown, Shown(plot)));
            }
            Round("Seedlings");
            Assert.False(farm.CanBeTended);
            Hours(game, 5f);
            // Left ripe for 13 more hours, 18 in all, the crop withers.
            Hours(game, 13f);
            Assert.All(plots, plot => Assert.Equal("WitheredWheat", Shown(plot)));
            // Tending the withered plots clears them and sets the phase to -1.
            Round("-");
            Assert.Equal(-1, farm.CurrentGrowthPhase);

            Round("Seedlings");
            Hours(game, 5f);
            Round("-");
            // A harvest after 5 hours adds 8 food. Clearing the withered crop earlier added none.
            Assert.Equal(food + 8, Count(InventoryItemType.FOOD));
            Hours(game, 13f);
            // After a harvest, 13 more hours leave the plots empty at phase -1 rather than
            // withering.
            Assert.Equal(-1, farm.CurrentGrowthPhase);
            Assert.All(plots, plot => Assert.Equal("-", Shown(plot)));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Equipment_IsWornFromTheStart_ChangesStats_AndGoesToTheInventoryOrIsDestroyedWhenTakenOff()
        {
            using GameDriver game = Level();
            GameObject squire = With(ProfessionType.Squire), bandit = GameDriver.Find("Bandit");
            GameObject sword = Held(squire), banditSword = Held(bandit);
            Assert.Equal("Sword", Services.Catalog.GetCatalog(sword).name);
            Assert.True(sword.activeSelf);
            // The squire's sword is active, while the bandit's is held inactive.
            Assert.False(banditSword.activeSelf);
            // The sword adds 2 strength, and the squire has 2 armor.
            Assert.Equal(Strength(squire).BaseValue + 2, Strength(squire).Value);
            Assert.Equal(2, squire.GetComponent<StatisticComponent>().GetStatData(StatType.ARMOR).Value);

            squire.GetComponent<EquipmentHolderComponent>().Unequip(EquipmentSlot.MAIN_HAND);
            bandit.GetComponent<EquipmentHolderComponent>().Unequip(EquipmentSlot.MAIN_HAND);
            game.Step(1);
            Assert.Equal(Strength(squire).BaseValue, Strength(squire).Value);
            // Only the squire's sword goes to the inventory as one weapon. Both sword objects are
            // destroyed, which Unity's bool conversion shows as false.
            Assert.Equal(1, Count(InventoryItemType.WEAPONS));
            Assert.False(sword);
            Assert.False(banditSword);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Equipment_TheSameItemIsWornOnce_ALoadWearsItAgainWithItsStatsOnce_AndItGoesWithItsDeadWearer()
        {
            string name;
            using (GameDriver game = Level())
            {
                GameObject squire = With(ProfessionType.Squire);
                name = Name(squire);
                // Equipping the definition already worn returns false and adds no second item to
                // the slot.
                Assert.False(squire.GetComponent<EquipmentHolderComponent>().EquipItem(Services.Catalog.GetCatalogComponent<EquipmentDefinitionComponent>(Held(squire))));
                Assert.Equal(1, Held(squire).transform.parent.childCount);
                game.Execute("menu GlobalGameData Save Game");
            }
            using (GameDriver game = Title())
            {
                Run(game, "load 1", "delete 1");
                GameObject squire = GameDriver.Find(name), sword = Held(squire);
                // After the load, the sword is worn again and its +2 is applied once, not twice.
                Assert.Equal(Strength(squire).BaseValue + 2, Strength(squire).Value);
                Run(game, "menu " + name + " Change Motive", "wait 3");
                // The wearer's death takes its sword with it.
                Assert.False(squire);
                Assert.False(sword);
                Assert.Empty(game.Errors);
            }
        }
    }
}
