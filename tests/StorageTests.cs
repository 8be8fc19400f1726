// Gathering, carrying, storage and inventory.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets.Dialog;
using Assets.Scripts.UI.Widgets.Inventory;
using Example;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// Shorthand for finding a scene object by its name.
        /// </summary>
        private static GameObject Obj(string name) => GameDriver.Find(name);

        /// <summary>
        /// The count is read fresh on every access, so reading it before and after an action gives
        /// the change.
        /// </summary>
        private static int Wood => Services.InventoryManager.GetCount(InventoryItemType.WOOD);

        /// <summary>
        /// Single throws unless the target offers exactly one interaction of type T.
        /// </summary>
        private static T Offered<T>(GameObject target) => target.GetComponent<InteractionProviderComponent>().Interactions.OfType<T>().Single();

        // What a radial menu item queues when the player clicks it.
        private static void Command(GameObject actor, GameObject target, InteractionDefinition definition, Vector3? clicked = null) =>
            new InteractionDefData(definition, new InteractionData(actor, target, Interaction.InteractionPriority.USER_DIRECTED, clicked ?? target.transform.position)).QueueInteractionOnData();

        /// <summary>
        /// This returns null when nothing is visible in the queue, so callers use ?. on it.
        /// </summary>
        private static Interaction Doing(GameObject actor) => actor.GetComponent<InteractionQueueComponent>().CurrentVisibleInteraction;

        /// <summary>
        /// Ada is ordered to pick up the wood pile. The pile is returned once she carries it, or
        /// the test fails within 200 steps.
        /// </summary>
        private static GameObject PickUpPile(GameDriver game, GameObject ada)
        {
            GameObject pile = Obj("Wood pile");
            Command(ada, pile, GlobalGameData.Tuning.PickUpInteraction);
            StepUntil(game, () => CarryPosture.IsCarryingTarget(ada, pile), 200);
            return pile;
        }

        /// <summary>
        /// The first character matching the predicate is selected by clicking its display name.
        /// Later right clicks then command that character.
        /// </summary>
        private static GameObject Select(GameDriver game, Func<ProfessionComponent, bool> who)
        {
            GameObject actor = FindAll<ProfessionComponent>().First(who).gameObject;
            game.Execute("point " + GameDriver.DisplayName(actor));
            game.Execute("click");
            return actor;
        }

        [Fact]
        public void Harvest_UsesUpTheTreeDropsWoodAndGoesOnToTheNextTreeNearTheClick()
        {
            using GameDriver game = Level();
            // The villager is selected so that the right click on Tree1 commands it.
            GameObject villager = Select(game, p => p.CurrentProfessionType == ProfessionType.Villager);
            Quiet(villager);
            float experience = villager.GetComponent<ProfessionComponent>().CurrentExperience;
            GameObject tree = Obj("Tree1");
            game.Execute("point Tree1");
            game.Execute("rclick");
            // The harvest must have begun within 20 steps of the right click.
            StepUntil(game, () => Doing(villager)?.InteractionDefinition is HarvestGatherableFromSource, 20);

            // The tree counts as null once it is destroyed, which is the Unity comparison for a
            // destroyed object.
            StepUntil(game, () => tree == null, 200);
            // One felled tree adds exactly 20 experience.
            Assert.Equal(experience + 20f, villager.GetComponent<ProfessionComponent>().CurrentExperience);
            // The dropped wood must lie within 3.01 units of (-12, 0, 8).
            Assert.Contains(FindAll<CatalogReferenceComponent>(), item => item.name == "Wood(Clone)" && Vector3.Distance(item.transform.position, new Vector3(-12f, 0f, 8f)) <= 3.01f);
            StepUntil(game, () => Doing(villager)?.Target != null, 10);
            // Without a further command, the villager's next target is one of the other two trees.
            Assert.Contains(Doing(villager).Target.name, new[] { "Tree2", "Tree3" });

            // The last tree near the click: the villager picks up what it dropped.
            StepUntil(game, () => Obj("Tree2") == null && Obj("Tree3") == null, 300);
            // With no trees left, the villager picks up a wood stack it dropped.
            StepUntil(game, () => CarryPosture.GetCarriedObject(villager)?.name == "Wood(Clone)", 50);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Gather_CollectsNearbyStacksUpToTheLimitThenStoresThem()
        {
            using GameDriver game = Level();
            GameObject ada = Obj("Ada"), pile = Obj("Wood pile");
            Quiet(ada);
            // Three more stacks of the pile's catalog are spawned within 1.5 units of the pile.
            // Six stacks now lie there in total.
            LootComponent.SpawnLoot(new Dictionary<CatalogData, int> { { Services.Catalog.GetCatalog(pile), 3 } }, pile.transform.position, 1.5f);
            int before = Wood;
            Command(ada, pile, GlobalGameData.Tuning.GatherItemInteraction);

            // 3 + 3 lie there; the limit is 5 stacks.
            StepUntil(game, () => Doing(ada)?.InteractionDefinition is PlaceCarriedItemInStorage, 200);
            // Of the six stacks, five are carried, which is the gather limit.
            Assert.Equal(5, CarryPosture.GetCarriedObject(ada).GetComponent<StackedGatherableComponent>().NumStacks);
            // The agent's stopping distance becomes 2 while it carries the load to storage.
            StepUntil(game, () => ada.GetComponent<NavMeshAgent>().stoppingDistance == 2f, 20);

            StepUntil(game, () => !CarryPosture.IsCarryingAnything(ada), 200);
            // Exactly the five carried stacks enter the inventory.
            Assert.Equal(before + 5, Wood);
            // Ada ends within 6 units of the storage.
            Assert.True(Vector3.Distance(ada.transform.position, Obj("Storage").transform.position) < 6f);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void PickUp_CarriesOnTheCarrySlot_ARightClickOnTheCarrierPutsItDown()
        {
            using GameDriver game = Level();
            // Ada is selected so that the right click on Ada is her own command.
            GameObject ada = Select(game, p => GameDriver.DisplayName(p.gameObject) == "Ada");
            Quiet(ada); // no one else comes for the pile and stands in front of Ada for the right click
            GameObject pile = PickUpPile(game, ada);
            // The carried pile is parented to Ada's CarrySlot.
            Assert.Same(ada.transform.Find("CarrySlot"), pile.transform.parent);
            // While it is carried, the pile sits on the IgnoreRaycast layer. It returns to the
            // GameObject layer once it is put down.
            Assert.Equal(Utils.Layers.IgnoreRaycast, pile.layer);

            game.Execute("point Ada");
            game.Execute("rclick");

            StepUntil(game, () => !CarryPosture.IsCarryingAnything(ada), 20);
            Assert.Equal(Utils.Layers.GameObject, pile.layer);
            // After it is put down, the pile is reparented under GATHERABLES and lies within 1
            // unit of Ada.
            Assert.Equal("GATHERABLES", pile.transform.parent.name);
            Assert.True(Vector3.Distance(ada.transform.position, pile.transform.position) < 1f);
        }

        [Fact]
        public void PutDownHere_DropsTheCarriedObjectAtTheClickedSpot()
        {
            using GameDriver game = Level();
            GameObject ada = Obj("Ada"), pile = PickUpPile(game, ada), terrain = Obj("Terrain");
            var spot = new Vector3(2f, 0f, -6f);
            // The clicked spot is passed as the interaction's position. The pile must land within
            // 0.5 units of it.
            Command(ada, terrain, Offered<PutDownCarriedObjectHere>(terrain), spot);

            StepUntil(game, () => !CarryPosture.IsCarryingAnything(ada), 200);
            Assert.True(Vector3.Distance(spot, pile.transform.position) < 0.5f);
        }

        [Fact]
        public void PutInThisStorage_TheCarriedStacksEnterTheInventory()
        {
            using GameDriver game = Level();
            GameObject ada = Obj("Ada");
            Quiet(ada);
            GameObject pile = PickUpPile(game, ada), storage = Obj("Storage");
            int before = Wood;
            // The pile is stored through the storage's own offered interaction.
            Command(ada, storage, Offered<PutDownInThisStorage>(storage));

            // The pile object is destroyed once its stacks enter the inventory.
            StepUntil(game, () => pile == null, 200);
            Assert.False(CarryPosture.IsCarryingAnything(ada));
            // The pile holds three stacks, so wood rises by 3.
            Assert.Equal(before + 3, Wood);
            // The inventory panel's wood cell shows the updated count.
            Assert.Equal(Wood.ToString(), Find<InventoryPanel>().GatherableCells.First(cell => cell.ItemType == InventoryItemType.WOOD).Cell.text);
        }

        [Fact]
        public void ShowStorage_ListsEveryItemWithItsCount_ARowEnablesAccept_WhichCloses()
        {
            using GameDriver game = Level();
            GameObject storage = Obj("Storage");
            InteractionDefinition show = Offered<ShowStorageContents>(storage);
            // Four wood are added, so the Wood row is sure to appear.
            Services.InventoryManager.AddItem(Services.Catalog.GetCatalog(Obj("Wood pile")), 4);
            Command(Obj("Ada"), storage, show);
            // One frame lets the dialog open.
            game.Step(1);

            Assert.NotNull(Find<SelectItemDialog>());
            // ToDictionary throws on duplicate row names, so every row name must be unique.
            var rows = FindAll<ItemDialogRow>().ToDictionary(row => row.NameText.text, row => row.CountText.text);
            // Every canonical item in the inventory, across all types, must have a row with its
            // count. The dictionary comparison ignores the order of the rows.
            var expected = Enum.GetValues<InventoryItemType>().SelectMany(Services.InventoryManager.GetCanonicalsInInventory)
                .ToDictionary(entry => entry.Key.LocalizedName, entry => entry.Value.ToString());
            Assert.Equal(expected, rows);
            Assert.Equal(Wood.ToString(), rows["Wood"]);

            // The dialog: a row enables Accept, which closes it.
            Button accept = GameDriver.Find("AcceptButton", true).GetComponent<Button>();
            // Accept stays disabled until a row is chosen.
            Assert.False(accept.interactable);

            game.Execute("point ItemRow(Clone)#2");
            game.Execute("click");
            Assert.True(accept.interactable);
            game.Execute("point AcceptButton");
            game.Execute("click");
            // Accepting closes the dialog.
            Assert.Null(Find<SelectItemDialog>());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void InventoryPanel_PopulationDropsWhenATownspersonDies()
        {
            using GameDriver game = Level();
            InventoryPanel panel = Find<InventoryPanel>();
            int population = Services.Factions.GetFactionMemberCount(FactionManager.FactionType.PLAYER);
            // The population cell reads "members/limit", for example "6/8".
            Assert.Equal(population + "/" + Services.Town.PopulationLimit, panel.PopulationCellCountText.text);

            GameObject villager = FindAll<ProfessionComponent>().First(p => p.CurrentProfessionType == ProfessionType.Villager).gameObject;
            // The menu command is what leads to this villager's removal here. The panel then shows
            // one fewer member.
            game.Execute("menu " + GameDriver.DisplayName(villager) + " Change Motive");
            StepUntil(game, () => villager == null, 200);
            Assert.Equal(population - 1 + "/" + Services.Town.PopulationLimit, panel.PopulationCellCountText.text);
        }

        [Fact]
        public void Containers_ADestroyedStorageLeavesTheRegistry_GatheringAndStoringThenFail()
        {
            using GameDriver game = Level();
            GameObject ada = Obj("Ada"), pile = Obj("Wood pile"), storage = Obj("Storage");
            // At the start, the level's storage is the only registered container.
            Assert.Equal(new[] { storage }, Services.InventoryManager.GetContainers());
            // The priority is AUTONOMY here, so the test shows what characters would choose on
            // their own.
            var autonomous = new InteractionData(ada, pile, Interaction.InteractionPriority.AUTONOMY);
            Assert.True(GlobalGameData.Tuning.GatherItemInteraction.ComprehensiveTest(autonomous));

            UnityEngine.Object.Destroy(storage);
            // Destroy takes effect at the end of the frame, so one step runs before the registry
            // is checked.
            game.Step(1);
            Assert.Empty(Services.InventoryManager.GetContainers());
            Assert.False(Services.InventoryManager.HasContainers());
            // With no container left, autonomy no longer chooses to gather.
            Assert.False(GlobalGameData.Tuning.GatherItemInteraction.ComprehensiveTest(autonomous));

            // A gather still runs at the player's command, but nothing can store what it carries.
            Command(ada, pile, GlobalGameData.Tuning.GatherItemInteraction);
            // The storing step starts, then ends, and Ada still carries the pile, because no
            // storage took it.
            StepUntil(game, () => Doing(ada)?.InteractionDefinition is PlaceCarriedItemInStorage, 200);
            StepUntil(game, () => !(Doing(ada)?.InteractionDefinition is PlaceCarriedItemInStorage), 200);
            Assert.True(CarryPosture.IsCarryingTarget(ada, pile));
        }

        [Fact]
        public void Autonomy_SkipsUnreachableTargetsAndHarvestsOnlyAfterAUserCommand()
        {
            using GameDriver game = Level();
            GameObject ada = Obj("Ada"), pile = Obj("Wood pile"), tree = Obj("Tree2");
            InteractionDefinition gather = GlobalGameData.Tuning.GatherItemInteraction;
            // Once the pile is marked unreachable, it fails the autonomous test. A user-directed
            // test still passes.
            ada.GetComponent<RoutingComponent>().AddToUnreachableObjects(Utils.GetObjectId(pile));
            Assert.False(gather.ComprehensiveTest(new InteractionData(ada, pile, Interaction.InteractionPriority.AUTONOMY)));
            Assert.True(gather.ComprehensiveTest(new InteractionData(ada, pile, Interaction.InteractionPriority.USER_DIRECTED)));

            // The apprentice takes up its master's last harvest command near the master.
            GameObject apprentice = FindAll<ProfessionComponent>().First(p => p.CurrentProfession.Tuning.IsApprenticeProfession).gameObject;
            InteractionDefinition harvest = Offered<HarvestGatherableFromSource>(tree);
            // Before any command, the apprentice fails the test for Tree2.
            Assert.False(harvest.Test(apprentice, tree, true));
            // Ada's command on Tree1 makes both Ada and the apprentice pass the test for Tree2.
            Command(ada, Obj("Tree1"), harvest);
            Assert.True(harvest.Test(ada, tree, true));
            Assert.True(harvest.Test(apprentice, tree, true));
        }
    }
}
