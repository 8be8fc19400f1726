// Content: the catalog entries and their prefabs: gatherable items, equipment, trees and rocks,
// buildings with their recipes, the bed, the farm, the campfire, the characters and their headline.
using System.Collections.Generic;
using Assets.Scripts.Animation;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.DebugItems;
using Assets.Scripts.Components.Farm;
using Assets.Scripts.Components.Headlines;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using Assets.Scripts.LevelInitialization;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Objectives;
using Assets.Scripts.Service.Persistence;
using UnityEngine;
using UnityEngine.AI;
using StatType = Assets.Scripts.Components.StatisticComponent.StatType;

namespace Assets.Scripts.Content
{
    public static partial class GameContent
    {
        /// <summary>
        /// Entries built by the Build methods and kept for later builders: sWood, for example, is
        /// the tree's loot and a shop trade good, and sHouse is both an objective's target and the
        /// home of sBed.
        /// </summary>
        static CatalogData sWood;
        static CatalogData sStone;
        static CatalogData sFood;
        static CatalogData sGold;
        static EquipmentDefinitionComponent sSword;
        static EquipmentDefinitionComponent sTunic;
        static ProfessionTokenItemComponent sToken;
        static CatalogData sTree;
        static CatalogData sRock;
        static CatalogData sCampfire;
        static CatalogData sBanditCamp;
        static CatalogData sFarm;
        static CatalogData sBed;
        static RecipeComponent sStorage;
        static RecipeComponent sHouse;
        static RecipeComponent sShop;
        static ObjectiveDefinition[] sObjectives;
        static CatalogData sVillagerCharacter;
        static CatalogData sBanditCharacter;
        static CharacterSpawnPoint sApplicantSpawner;

        /// <summary>An item that lies in the world, is gathered in stacks and counted in the inventory.</summary>
        static CatalogData Gatherable(string name, string label, InventoryItemType type, params InteractionDefinition[] offered)
        {
            // The world template is half a unit on each side and stacks. Item type and icon go on
            // the catalog entry's object, not on the template.
            GameObject template = Template(name, new Vector3(0.5f, 0.5f, 0.5f), offered);
            template.AddComponent<StackedGatherableComponent>();
            CatalogData catalog = Catalog(name, label, PersistableParentType.GATHERABLES, template, true);
            GatherableItemComponent item = catalog.gameObject.AddComponent<GatherableItemComponent>();
            item.ItemType = type;
            item.Icon = Icon(name);
            return catalog;
        }

        static EquipmentDefinitionComponent Equipment(string name, string label, EquipmentSlot slot, InventoryItemType type, StatType stat, int value)
        {
            GameObject template = ContentUtil.Prefab(name);
            // Body equipment gets a SkinnedMeshRenderer, like the character's outfit renderer;
            // other slots get a plain MeshRenderer. So the Tunic is skinned and the Sword is not.
            Renderer renderer = slot == EquipmentSlot.BODY ? (Renderer)template.AddComponent<SkinnedMeshRenderer>() : template.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = Blank();
            EquipmentDefinitionComponent equipment = Catalog(name, label, PersistableParentType.UNSPECIFIED, template).gameObject.AddComponent<EquipmentDefinitionComponent>();
            equipment.Slot = slot;
            equipment.ItemType = type;
            equipment.Icon = Icon(name);
            // Each piece applies one stat: the Sword gives +2 STRENGTH and the Tunic gives +2
            // ARMOR.
            equipment.AppliedStats = new[] { new StatisticComponent.StatValuePair { Type = stat, BaseValue = value } };
            return equipment;
        }

        static void BuildItems()
        {
            sWood = Gatherable("Wood", "Wood", InventoryItemType.WOOD);
            sStone = Gatherable("Stone", "Stone", InventoryItemType.STONE);
            // Food is the only gatherable that offers an interaction of its own, sEat.
            sFood = Gatherable("Food", "Food", InventoryItemType.FOOD, sEat);
            sGold = Gatherable("Gold", "Gold", InventoryItemType.GOLD);
            sSword = Equipment("Sword", "Sword", EquipmentSlot.MAIN_HAND, InventoryItemType.WEAPONS, StatType.STRENGTH, 2);
            sTunic = Equipment("Tunic", "Padded tunic", EquipmentSlot.BODY, InventoryItemType.ARMOR, StatType.ARMOR, 2);
            // Unlike Gatherable, the badge template is smaller and gets no
            // StackedGatherableComponent.
            GameObject token = Template("SquireToken", new Vector3(0.3f, 0.3f, 0.3f));
            sToken = Catalog("SquireToken", "Squire's badge", PersistableParentType.GATHERABLES, token, true).gameObject.AddComponent<ProfessionTokenItemComponent>();
            sToken.ItemType = InventoryItemType.PROFESSION_TOKEN;
            sToken.Icon = Icon("SquireToken");
        }

        /// <summary>
        /// One loot set holding one entry of count copies of the item; trees and rocks use 2, the
        /// bandit 1.
        /// </summary>
        static LootDropsTable Loot(CatalogData item, int count)
        {
            var set = new LootDropsTable.LootSet();
            set.LootEntries.Add(new LootDropsTable.LootEntry { DroppedObject = item, Count = count });
            var table = new LootDropsTable();
            table.LootSets.Add(set);
            return table;
        }

        /// <summary>A tree or rock: a few swings wear it down, then it drops its loot.</summary>
        static CatalogData Source(string name, string label, PersistableParentType parentType, float size, ProfessionActivity activity, CatalogData loot)
        {
            // Height is twice the size: the Tree is 1 by 2 by 1 and the Rock 1.5 by 3 by 1.5. The
            // obstacle radius is half the size, 0.5 and 0.75, matching the half-width.
            GameObject template = Template(name, new Vector3(size, size * 2f, size), sHarvest);
            template.AddComponent<DurabilityComponent>().DurabilityPoints = 3;
            template.AddComponent<NavMeshObstacle>().radius = size / 2f;
            CatalogData catalog = Catalog(name, label, parentType, template);
            GatherableSourceComponent source = catalog.gameObject.AddComponent<GatherableSourceComponent>();
            source.ProfessionActivity = activity;
            source.LootTable = Loot(loot, 2);
            // Every source grants the Villager profession 20 experience, whatever its activity.
            source.ExperienceGains = new[] { new ProfessionFloatPair { Profession = ProfessionType.Villager, Value = 20f } };
            return catalog;
        }

        /// <summary>
        /// The name is copied from the catalog entry and the icon is looked up by its object name.
        /// With no cost arguments, as for the Bed, the cost list is empty.
        /// </summary>
        static RecipeComponent Recipe(CatalogData catalog, int popularity, int minutesToLearn, params RecipeComponent.ItemCountPair[] cost)
        {
            RecipeComponent recipe = catalog.gameObject.AddComponent<RecipeComponent>();
            recipe.LocalizedName = catalog.LocalizedName;
            recipe.Icon = Icon(catalog.name);
            recipe.PopularityContribution = popularity;
            recipe.MinutesRequiredToLearn = minutesToLearn;
            // The cost goes into a new list, written through Set under the field name m_Cost.
            recipe.Set("m_Cost", new List<RecipeComponent.ItemCountPair>(cost));
            return recipe;
        }

        static RecipeComponent.ItemCountPair Cost(InventoryItemType type, int count)
        {
            return new RecipeComponent.ItemCountPair { ItemType = type, Count = count };
        }

        static SlotComponent.Slot Slot(SlotComponent.SlotName name, float x, float y, float z)
        {
            return new SlotComponent.Slot { Name = name, Position = new Vector3(x, y, z) };
        }

        /// <summary>
        /// A building placed from the build panel: its pieces show as not yet built until builders
        /// at the four construction slots finish it.
        /// </summary>
        static RecipeComponent Building(string name, string label, int popularity, int minutesToLearn, RecipeComponent.ItemCountPair[] cost, params InteractionDefinition[] offered)
        {
            // sConstruct is always added after the interactions the building offers itself.
            var interactions = new List<InteractionDefinition>(offered) { sConstruct };
            // The obstacle box and the placement box both use the template's 4 by 3 by 4 size,
            // centred 1.5 up, so they span from the ground to height 3.
            GameObject template = Template(name, new Vector3(4f, 3f, 4f), interactions.ToArray());
            NavMeshObstacle obstacle = template.AddComponent<NavMeshObstacle>();
            obstacle.shape = NavMeshObstacleShape.Box;
            obstacle.center = new Vector3(0f, 1.5f, 0f);
            obstacle.size = new Vector3(4f, 3f, 4f);
            GameObject walls = Child(template, "Walls");
            // Only the walls carry the WallsDownHidden tag; the roof sits at height 3, the top of
            // the box.
            walls.tag = Utils.Tags.WallsDownHidden;
            walls.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            GameObject roof = Child(template, "Roof", 0f, 3f, 0f);
            roof.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            Child(template, "Footprint").AddComponent<NavMeshModifierVolume>();
            BuildingComponent building = template.AddComponent<BuildingComponent>();
            // The pieces are listed walls first, then roof.
            building.BuildOrder = new List<GameObject> { walls, roof };
            building.InstalledFurniture = new List<BuildingComponent.FurnitureLocationData>();
            // These four names must match entries in the SlotComponent below. Each slot sits 3
            // units out on one side, just outside the 2-unit half-width; the decoration slot is at
            // z 3.5.
            building.ConstructionRoutingSlots = new[] { SlotComponent.SlotName.ROUTING_SLOT_0, SlotComponent.SlotName.ROUTING_SLOT_1, SlotComponent.SlotName.ROUTING_SLOT_2, SlotComponent.SlotName.ROUTING_SLOT_3 };
            template.AddComponent<SlotComponent>().Slots = new[]
            {
                Slot(SlotComponent.SlotName.ROUTING_SLOT_0, 3f, 0f, 0f), Slot(SlotComponent.SlotName.ROUTING_SLOT_1, -3f, 0f, 0f),
                Slot(SlotComponent.SlotName.ROUTING_SLOT_2, 0f, 0f, 3f), Slot(SlotComponent.SlotName.ROUTING_SLOT_3, 0f, 0f, -3f),
                Slot(SlotComponent.SlotName.DECORATION_SLOT_0, 0f, 0f, 3.5f),
            };
            CatalogData catalog = Catalog(name, label, PersistableParentType.BUILDINGS, template);
            catalog.gameObject.AddComponent<PlaceableObjectComponent>().PlacementBlockers = new[]
            {
                new PlaceableObjectComponent.PlacementBox { Center = new Vector3(0f, 1.5f, 0f), Size = new Vector3(4f, 3f, 4f) },
            };
            // Building returns the recipe, not the catalog entry, so callers reach the template
            // through TemplateOf and the entry through GetComponent.
            return Recipe(catalog, popularity, minutesToLearn, cost);
        }

        /// <summary>
        /// Returns the same object, so it can be used inside the array initializer below.
        /// </summary>
        static ObjectiveDefinition Objective(ObjectiveDefinition objective, string label, GlobalEventType updateOn)
        {
            objective.LocalizedName = label;
            objective.UpdateOnEvent = updateOn;
            return objective;
        }

        /// <summary>After BuildItems: sources drop items, the farm grows food, the shop trades them.</summary>
        static void BuildWorldObjects()
        {
            sTree = Source("Tree", "Tree", PersistableParentType.TREES, 1f, ProfessionActivity.ChopTrees, sWood);
            sRock = Source("Rock", "Rock", PersistableParentType.OTHER_HARVESTABLES, 1.5f, ProfessionActivity.Mine, sStone);

            GameObject campfire = Template("Campfire", new Vector3(1f, 0.5f, 1f), sViewCampfire);
            TimeEnabledComponent nightFire = campfire.AddComponent<TimeEnabledComponent>();
            nightFire.StartHour = 6f;
            nightFire.EndHour = 18f;
            nightFire.IsActiveDuringHours = false;
            nightFire.ObjectToToggle = Child(campfire, "Fire");
            nightFire.ObjectToToggle.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            sCampfire = Catalog("Campfire", "Campfire", PersistableParentType.UNSPECIFIED, campfire);
            // The bandit camp is a 2-unit cube that offers only sSiege.
            sBanditCamp = Catalog("BanditCamp", "Bandit camp", PersistableParentType.UNSPECIFIED, Template("BanditCamp", new Vector3(2f, 2f, 2f), sSiege));

            GameObject farm = Template("Farm", new Vector3(6f, 0.2f, 6f), sTendFarm);
            GameObject plots = Child(farm, "Plots");
            // Integer division and remainder place the four plots at x and z of -1.5 or 1.5, the
            // corners of a 3-unit square in the 6-unit farm. i = 3 gives x = 1 × 3 − 1.5 = 1.5 and
            // z = 1 × 3 − 1.5 = 1.5.
            for (int i = 0; i < 4; i++)
            {
                // Routes to a plot give it an object id; the plot is saved as part of the farm.
                Child(plots, "Plot" + (i + 1), i % 2 * 3f - 1.5f, 0f, i / 2 * 3f - 1.5f).AddComponent<NotPersistedComponent>();
            }
            // The farm is given the parent of the plots rather than a list of them.
            farm.AddComponent<FarmComponent>().Plots = plots.transform;
            sFarm = Catalog("Farm", "Farm", PersistableParentType.OTHER_HARVESTABLES, farm);
            // CropTuning goes on the catalog entry's object, and sFood is what the crop yields.
            CropTuning crop = sFarm.gameObject.AddComponent<CropTuning>();
            crop.CropFoodObject = sFood;
            // Each phase's hours count from the end of the phase before it.
            crop.Set("m_GrowthPhases", new[]
            {
                new CropGrowthPhase { PhaseType = GrowthPhaseType.GROWING, Model = ContentUtil.Prefab("Seedlings") },
                new CropGrowthPhase { PhaseType = GrowthPhaseType.HARVESTABLE, Model = ContentUtil.Prefab("RipeWheat"), HoursTillNextPhase = 4f },
                new CropGrowthPhase { PhaseType = GrowthPhaseType.WITHERED, Model = ContentUtil.Prefab("WitheredWheat"), HoursTillNextPhase = 12f },
            });

            // The bed is 1 by 0.6 by 2. Its routing slot is 1.2 to the side, past the 0.5
            // half-width, and its containment slot is 0.5 up.
            GameObject bed = Template("Bed", new Vector3(1f, 0.6f, 2f), sSleep, sGetInBed);
            bed.AddComponent<SlotComponent>().Slots = new[]
            {
                Slot(SlotComponent.SlotName.ROUTING_SLOT_0, 1.2f, 0f, 0f), Slot(SlotComponent.SlotName.CONTAINMENT_SLOT_0, 0f, 0.5f, 0f),
            };
            sBed = Catalog("Bed", "Bed", PersistableParentType.BUILDINGS, bed);
            // The returned recipe is not kept: the bed costs nothing, and the house below also
            // installs it as furniture.
            Recipe(sBed, 2, 0);

            sStorage = Building("Storage", "Storage", 5, 0, new[] { Cost(InventoryItemType.WOOD, 5) }, sShowStorage, sEatFromStorage, sPutInThisStorage);
            // ContainerComponent goes on the template, reached through TemplateOf, because
            // Building returns the recipe.
            TemplateOf(sStorage).AddComponent<ContainerComponent>();
            // The house offers no interaction but sConstruct and costs 8 wood and 2 stone.
            sHouse = Building("House", "House", 10, 0, new[] { Cost(InventoryItemType.WOOD, 8), Cost(InventoryItemType.STONE, 2) });
            // Room for 8: the town of 6 can take in 2 applicants.
            TemplateOf(sHouse).GetComponent<BuildingComponent>().Housing = 8;
            // The list was created empty in Building; the house's bed is placed 3 units along z.
            TemplateOf(sHouse).GetComponent<BuildingComponent>().InstalledFurniture.Add(new BuildingComponent.FurnitureLocationData { Catalog = sBed, Position = new Vector3(0f, 0f, 3f) });
            // The shop is the only building with learning time, 120 minutes, and it costs 10 wood
            // and 5 stone.
            sShop = Building("Shop", "Shop", 15, 120, new[] { Cost(InventoryItemType.WOOD, 10), Cost(InventoryItemType.STONE, 5) }, sShowShop);
            // Trades are set on the shared sShowShop definition after the shop is built: 3 wood
            // for 1 gold, and 1 gold for 2 food.
            sShowShop.AllTrades = new[]
            {
                ShowShopTrade(sWood, 3, sGold, 1, "Sell 3 wood for 1 gold"),
                ShowShopTrade(sGold, 1, sFood, 2, "Buy 2 food for 1 gold"),
            };

            // The three objectives are popularity of at least 75, at least 8 in the PLAYER
            // faction, and 2 houses. Each is checked again when its UpdateOnEvent event fires.
            PopularityObjective popularity = Asset<PopularityObjective>("PopularityObjective");
            popularity.PopularityThreshold = 75f;
            popularity.Comparison = PopularityObjective.ComparisonType.GreaterThanOrEqual;
            FactionCountObjective population = Asset<FactionCountObjective>("PopulationObjective");
            population.FactionsToCheck = new[] { FactionManager.FactionType.PLAYER };
            population.TotalCount = 8;
            population.Comparison = FactionCountObjective.ComparisonType.GreaterThanOrEqual;
            HaveBuildingObjective houses = Asset<HaveBuildingObjective>("HouseObjective");
            // The objective refers to the catalog entry, found on the house recipe's object.
            houses.Building = sHouse.GetComponent<CatalogData>();
            houses.Count = 2;
            sObjectives = new[]
            {
                Objective(popularity, "Reach a popularity of 75", GlobalEventType.kPopularityChanged),
                Objective(population, "Have 8 townsfolk", GlobalEventType.kFactionMemberChanged),
                Objective(houses, "Have 2 houses", GlobalEventType.kBuildingAdded),
            };
        }

        /// <summary>
        /// Goes from any component on a catalog entry's object to that entry's CanonicalInstance.
        /// </summary>
        static GameObject TemplateOf(Component catalogPart)
        {
            return catalogPart.GetComponent<CatalogData>().CanonicalInstance;
        }

        static Interactions.Definitions.ShowShop.Trade ShowShopTrade(CatalogData from, int fromCount, CatalogData to, int toCount, string label)
        {
            // Each trade pairs a catalog entry with a count on each side; the icon is that of the
            // item received.
            return new Interactions.Definitions.ShowShop.Trade
            {
                From = new CatalogDataIntPair { Catalog = from, Value = fromCount },
                To = new CatalogDataIntPair { Catalog = to, Value = toCount },
                LocalizedName = label,
                Icon = Icon(to.name),
            };
        }

        static SpriteRenderer SpriteChild(Transform parent, string name, Sprite sprite = null)
        {
            // A sprite left null here stays empty until something else assigns one.
            SpriteRenderer renderer = Child(parent.gameObject, name).AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            return renderer;
        }

        /// <summary>The icons over a character: attention mark, selection ring with health bar, thought balloon.</summary>
        static GameObject BuildHeadline()
        {
            // The three parts hang at heights 3 for attention, 2.5 for selection and 3.5 for the
            // thought balloon above the headline's root.
            GameObject headline = ContentUtil.Prefab("Headline");
            AttentionComponent attention = headline.AddComponent<AttentionComponent>();
            attention.RootTransform = Child(headline, "Attention", 0f, 3f, 0f).transform;
            attention.BackgroundRenderer = SpriteChild(attention.RootTransform, "Background");
            attention.IconRenderer = SpriteChild(attention.RootTransform, "Icon", Icon("StatPointsIcon"));
            SelectionDisplayComponent selection = headline.AddComponent<SelectionDisplayComponent>();
            selection.RootTransform = Child(headline, "Selection", 0f, 2.5f, 0f).transform;
            selection.SelectionSprite = SpriteChild(selection.RootTransform, "Ring");
            selection.FocusedSpriteImage = Icon("FocusedRing");
            selection.SelectedSpriteImage = Icon("SelectedRing");
            selection.HealthBG = SpriteChild(selection.RootTransform, "HealthBackground");
            selection.HealthFG = SpriteChild(selection.RootTransform, "Health");
            ThoughtBalloonComponent thought = headline.AddComponent<ThoughtBalloonComponent>();
            thought.RootTransform = Child(headline, "ThoughtBalloon", 0f, 3.5f, 0f).transform;
            thought.BackgroundRenderer = SpriteChild(thought.RootTransform, "Background");
            thought.IconRenderer = SpriteChild(thought.RootTransform, "Icon");
            // BalloonDisplayMinutes is 60 and DisplayCooldownMinutes is 180.
            thought.BalloonDisplayMinutes = 60;
            thought.DisplayCooldownMinutes = 180;
            return headline;
        }

        /// <summary>
        /// A character catalog entry. Its model carries the animator, whose event triggers fire the
        /// swing (101) and chat (105) events, and the hand slots for equipment.
        /// </summary>
        static CatalogData Character(string name, string label, FactionManager.FactionType faction, MotiveTuning[] motives, PersistableParentType parentType, GameObject headline)
        {
            // The template is 1 by 2 by 1. Motive, posture, statistic and profession components
            // are fetched below rather than added.
            GameObject template = Template(name, new Vector3(1f, 2f, 1f), sCharacterInteractions);
            CharacterDescriptionComponent description = template.AddComponent<CharacterDescriptionComponent>();
            description.Set("m_Faction", faction);
            template.AddComponent<AutonomyComponent>();
            template.AddComponent<HeadlineManagerComponent>().HeadlinePrefab = headline;
            // The DebugComponent is set to add -1000 to HEALTH.
            DebugComponent debug = template.AddComponent<DebugComponent>();
            debug.MotiveToChange = Motive.HEALTH;
            debug.MotiveValueToAdd = -1000f;
            template.GetComponent<MotiveComponent>().Set("m_Motives", motives);
            // Only two postures are supported: carrying an object and lying in bed.
            template.GetComponent<PostureComponent>().Set("m_SupportedPostures", new[] { PostureType.CARRYING_OBJECT, PostureType.LYING_IN_BED });
            template.GetComponent<StatisticComponent>().InitialStats = new[]
            {
                new StatisticComponent.StatValuePair { Type = StatType.ARMOR, BaseValue = 0 },
                new StatisticComponent.StatValuePair { Type = StatType.MOOD, BaseValue = 0 },
            };
            // Three thresholds: 100, 200 and 400.
            template.GetComponent<ProfessionComponent>().ExperienceTillNextLevel = new[] { 100, 200, 400 };

            // The Animator, outfit renderer and hand slots go on the Model child, not on the
            // template's root.
            GameObject model = Child(template, "Model");
            description.Model = model;
            Animator animator = model.AddComponent<Animator>();
            // The swing event sits on the attack state only, so one swing fires it once.
            foreach (var (eventId, state) in new[] { (101, "Attack_OneShot"), (105, "Chat_OneShot") })
            {
                AnimEventTrigger trigger = ScriptableObject.CreateInstance<AnimEventTrigger>();
                trigger.EventId = eventId;
                animator.AddBehaviour(trigger, state);
            }
            EquipmentHolderComponent equipment = template.AddComponent<EquipmentHolderComponent>();
            equipment.OutfitRenderer = model.AddComponent<SkinnedMeshRenderer>();
            equipment.OutfitRenderer.sharedMaterial = Blank();
            // The hands sit 0.4 to either side, 1 unit up.
            equipment.MainHandSlot = Child(model, "MainHandSlot", 0.4f, 1f, 0f).transform;
            equipment.OffHandSlot = Child(model, "OffHandSlot", -0.4f, 1f, 0f).transform;
            // The attachment child is named after the carry posture's bone and sits on the
            // template, 1.2 up and 0.5 forward, not under the model.
            Child(template, sCarryPosture.AttachmentBoneName, 0f, 1.2f, 0.5f);
            return Catalog(name, label, parentType, template);
        }

        /// <summary>After BuildProfessions.</summary>
        static void BuildCharacters()
        {
            // One headline prefab is shared by townsfolk and bandits.
            GameObject headline = BuildHeadline();
            // Townsfolk are in the PLAYER faction and are saved under PLAYER_CHARACTERS; bandits
            // use FOREST_NEUTRAL and NPC_CHARACTERS.
            sVillagerCharacter = Character("Townsperson", "Townsperson", FactionManager.FactionType.PLAYER, sCharacterMotives, PersistableParentType.PLAYER_CHARACTERS, headline);
            // Townsfolk uncover the fog of war around them: the bandit's spot, far from the town,
            // stays covered until someone walks up to it.
            sVillagerCharacter.CanonicalInstance.AddComponent<FoW.FogOfWarUnit>().radius = 18f;
            sBanditCharacter = Character("BanditCharacter", "Bandit", FactionManager.FactionType.FOREST_NEUTRAL, sEnemyMotives, PersistableParentType.NPC_CHARACTERS, headline);
            // A defeated bandit drops 1 gold, grants ProfessionType.None 50 experience and sets
            // PoplarityGain to 5.
            LootComponent loot = sBanditCharacter.CanonicalInstance.AddComponent<LootComponent>();
            loot.LootTable = Loot(sGold, 1);
            loot.ExperienceGains = new[] { new ProfessionFloatPair { Profession = ProfessionType.None, Value = 50f } };
            loot.PoplarityGain = 5f;
            // Bandits hidden in the fog of war stay still.
            sBanditCharacter.CanonicalInstance.GetComponent<AutonomyComponent>().DisableInFogOfWar = true;
            // Its spawn point leashes it; the prefab carries the leash so that a load restores it.
            sBanditCharacter.CanonicalInstance.AddComponent<LeashComponent>();

            // Applicants accepted into the town come from this spawn point (never placed in a scene).
            sApplicantSpawner = ContentUtil.Prefab("ApplicantSpawner").AddComponent<CharacterSpawnPoint>();
            // The spawner produces townsperson entries, starting with sVillager as their
            // profession.
            sApplicantSpawner.CharacterCatalog = sVillagerCharacter;
            sApplicantSpawner.InitialProfession = sVillager;
        }
    }
}
