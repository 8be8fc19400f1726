// Content: the two scenes. "TitleScreen" holds the global game data and the level select screen;
// "Level1" holds the services, the world and the spawn points of the town and its enemies.
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.LevelInitialization;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.UI.Widgets;
using UnityEngine;
using FactionType = Assets.Scripts.Service.FactionManager.FactionType;

namespace Assets.Scripts.Content
{
    public static partial class GameContent
    {
        // Columns after Flags are stats. Flags: S special (never picked at random), M main character, R repeatable.
        const string kTownsfolk = "Id,Name,Gender,Flags,Strength,Stamina,Dexterity,Intellect\n1,Ada,F,SM,3,4,3,4\n"
            + "2,Bram,M,,3,3,2,2\n3,Cora,F,,2,3,3,3\n4,Dane,M,,4,3,2,1\n5,Edda,F,,2,2,4,3\n6,Finn,M,,3,2,3,2\n7,Greta,F,,2,4,2,3\n"
            + "8,Hugo,M,,3,3,3,2\n9,Ilse,F,,2,3,2,4\n10,Jorn,M,,4,2,2,2\n11,Kaja,F,,3,3,3,1\n12,Lars,M,,2,4,3,2\n";
        const string kBandits = "Id,Name,Gender,Flags,Strength,Stamina,Dexterity,Intellect\n1,Bandit,M,R,3,3,2,1\n";

        /// <summary>
        /// Set in BuildUIPrefabs and copied into the UIService near the end of BuildLevel, so
        /// BuildUIPrefabs has to run first or the service receives null.
        /// </summary>
        static Canvas sCanvasPrefab;
        static Canvas sDebugCanvasPrefab;
        static GameObject sSelectItemDialogPrefab;
        /// <summary>
        /// One Transform per PersistableParentType, filled in BuildLevel. Place and SpawnPoint look
        /// up their parent here, so this map must be filled before the first object is placed.
        /// </summary>
        static Dictionary<PersistableParentType, Transform> sParents;
        /// <summary>
        /// Reset to 1000000 at the start of BuildLevel and advanced once per Place or SpawnPoint
        /// call. Ids therefore follow call order: the first spawn point gets 1000000, the
        /// apprentice spawn 1000001, and so on. Inserting or reordering a call shifts every id
        /// after it.
        /// </summary>
        static long sNextSceneObjectId;

        /// <summary>
        /// Scene objects keep fixed ids, as a scene file stores them, above the ids handed out at
        /// run time, so a loaded save finds them again.
        /// </summary>
        static void AddSceneObjectId(GameObject go)
        {
            // The post-increment gives this object the current value and leaves the next one for
            // the following call.
            go.AddComponent<ObjectIdComponent>().ForceAssignNewStaticObjectId(sNextSceneObjectId++);
        }

        /// <summary>
        /// Builds the three UI prefabs that BuildLevel later hands to the UIService.
        /// </summary>
        static void BuildUIPrefabs()
        {
            sCanvasPrefab = UIContent.CreateCanvasPrefab();
            sDebugCanvasPrefab = UIContent.CreateDebugCanvasPrefab();
            sSelectItemDialogPrefab = UIContent.CreateSelectItemDialogPrefab();
        }

        static void BuildTitleScreen()
        {
            // sGlobalGameDataPrefab comes from BuildGlobalGameData, which must already have run.
            // The rename drops the "(Clone)" suffix that Instantiate adds.
            Object.Instantiate(sGlobalGameDataPrefab.gameObject).name = "GlobalGameData";
            UIContent.BuildTitleScreen(LevelSceneName);
        }

        /// <summary>
        /// Every object made here stands on the ground plane at y = 0. A null parent leaves it at
        /// the scene root.
        /// </summary>
        static GameObject SceneObject(string name, float x, float z, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            // SetParent runs before the position is set, and the next line sets the position in
            // world space. As a result, x and z are world coordinates whatever the parent's own
            // position is.
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(x, 0f, z);
            return go;
        }

        /// <summary>A catalog object in the level, under the scene's parent for its type.</summary>
        static GameObject Place(CatalogData catalog, string name, float x, float z)
        {
            // The Instantiate overload that takes a parent keeps the given position in world
            // space. The parent comes from the catalog's DefaultParentType, so sParents must hold
            // that key.
            GameObject go = Object.Instantiate(catalog.CanonicalInstance, new Vector3(x, 0f, z), Quaternion.identity, sParents[catalog.DefaultParentType]);
            go.name = name;
            AddSceneObjectId(go);
            return go;
        }

        /// <summary>
        /// characterId defaults to -1 and level to 0. A positive id selects a row by its Id column
        /// in the predefined character list of the character's faction.
        /// </summary>
        static CharacterSpawnPoint SpawnPoint(string name, CatalogData character, ProfessionDefinition profession, float x, float z, int characterId = -1, int level = 0)
        {
            // The spawn point goes under the parent of the character catalog's type rather than
            // the scene root, and it takes a scene id like a placed object.
            CharacterSpawnPoint spawn = SceneObject(name, x, z, sParents[character.DefaultParentType]).AddComponent<CharacterSpawnPoint>();
            AddSceneObjectId(spawn.gameObject);
            spawn.PredefinedCharacterId = characterId;
            spawn.CharacterCatalog = character;
            spawn.InitialProfession = profession;
            spawn.ProfessionLevel = level;
            return spawn;
        }

        /// <summary>
        /// The order of steps matters here. Services come first. sParents must be filled before any
        /// SpawnPoint or Place call. The service fields are wired last, once every object they
        /// refer to exists.
        /// </summary>
        static void BuildLevel()
        {
            // Made first, so ServiceInitScript's Awake (Services.Init) runs before every other Awake.
            GameObject services = new GameObject("Services");
            // Set writes the named field, so the Services object carries the global data prefab
            // built by BuildGlobalGameData.
            services.AddComponent<ServiceInitScript>().Set("m_GlobalGameDataPrefab", sGlobalGameDataPrefab);
            RenderSettings.skybox = Blank();
            // Scene ids restart here on every build. The terrain does not use this counter; it
            // takes ObjectManager.kTerrainObjectId instead.
            sNextSceneObjectId = 1000000;

            GameObject terrain = SceneObject("Terrain", 0f, 0f);
            terrain.tag = Utils.Tags.Terrain;
            terrain.layer = kTerrainLayer;
            BoxCollider ground = terrain.AddComponent<BoxCollider>();
            // A box 1 high centred at y = -0.5 spans y = -1 to 0. Its top face is the y = 0 plane,
            // where SceneObject puts everything. The box reaches ±100 in x and z.
            ground.center = new Vector3(0f, -0.5f, 0f);
            ground.size = new Vector3(200f, 1f, 200f);
            terrain.AddComponent<TerrainComponent>();
            terrain.AddComponent<ObjectIdComponent>().ForceAssignNewStaticObjectId(ObjectManager.kTerrainObjectId);
            // GoHere and PutDownHere come from BuildInteractions, which must run before this
            // method or the list holds nulls.
            terrain.AddComponent<InteractionProviderComponent>().Set("m_Interactions", new List<Interactions.InteractionDefinition> { sGoHere, sPutDownHere });

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            // The camera starts 50 above the origin, and its rig targets the origin.
            camera.transform.position = new Vector3(0f, 50f, 0f);
            camera.AddComponent<Camera>();
            StrateCamC cameraRig = camera.AddComponent<StrateCamC>();
            cameraRig.cameraTarget = Vector3.zero;

            GameObject sun = new GameObject("Sun");
            DayNightController dayNight = sun.AddComponent<DayNightController>();
            sun.AddComponent<Light>();
            dayNight.SunLightColorCurve = new Gradient();
            dayNight.AmbientLightColorCurve = new Gradient();
            dayNight.DayNightFogColor = new Gradient();
            // The sun is dark at key 0.25, peaks at 1 at 0.5 and is dark again at 0.8. The moon is
            // at 0.3 up to key 0.2, off from 0.3 to 0.75, and back to 0.3 by 0.85.
            dayNight.SunIntensityCurve = new AnimationCurve(new Keyframe(0.25f, 0f), new Keyframe(0.5f, 1f), new Keyframe(0.8f, 0f));
            dayNight.MoonIntensityCurve = new AnimationCurve(new Keyframe(0.2f, 0.3f), new Keyframe(0.3f, 0f), new Keyframe(0.75f, 0f), new Keyframe(0.85f, 0.3f));
            dayNight.FogDensityCurve = new AnimationCurve();
            dayNight.AtmosphereThicknessCurve = new AnimationCurve();
            dayNight.ExposureCurve = new AnimationCurve();
            // Moon and Stars are children of the sun, so they move with it.
            dayNight.Moon = SceneObject("Moon", 0f, 0f, sun.transform).AddComponent<Light>();
            dayNight.Stars = SceneObject("Stars", 0f, 0f, sun.transform).AddComponent<ParticleSystem>();

            GameObject fog = new GameObject("FogOfWar");
            GameObject thumbnailCamera = new GameObject("ThumbnailCamera");
            // At x = z = 1000 the thumbnail container lies well outside the ground box, which ends
            // at ±100.
            GameObject thumbnailContainer = SceneObject("ThumbnailContainer", 1000f, 1000f);
            GameObject selectionRectangle = new GameObject("SelectionRectangle");
            selectionRectangle.AddComponent<MultiSelectRectangleDrawer>().Set("m_RectangleSpriteRenderer", selectionRectangle.AddComponent<SpriteRenderer>());
            GameObject routeArrow = new GameObject("RouteDestinationArrow");
            routeArrow.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            // The arrow starts hidden. The UIService receives this reference and is the only
            // holder of it built here.
            routeArrow.SetActive(false);
            GameObject gridProjector = new GameObject("GridProjector");
            GameObject townEntrance = SceneObject("Town entrance", -38f, 0f);

            // Making one parent per enum value guarantees that every PersistableParentType key
            // exists, so the lookups in Place and SpawnPoint cannot miss for any type.
            sParents = new Dictionary<PersistableParentType, Transform>();
            foreach (PersistableParentType type in System.Enum.GetValues(typeof(PersistableParentType)))
            {
                GameObject parent = new GameObject(type.ToString());
                parent.AddComponent<PersistableObjectParent>().ParentType = type;
                sParents[type] = parent.transform;
            }

            // Spawned in this order when the level has loaded; the main character (Ada) comes first.
            SpawnPoint("Ada spawn", sVillagerCharacter, sArchitect, 0f, 0f, 1, 2);
            // LinkApprenticeToId 1 points at the predefined character id given to the first spawn
            // point.
            SpawnPoint("Apprentice spawn", sVillagerCharacter, sApprentice, 2f, 0f).LinkApprenticeToId = 1;
            SpawnPoint("Villager spawn 1", sVillagerCharacter, sVillager, -2f, 2f);
            SpawnPoint("Villager spawn 2", sVillagerCharacter, sVillager, 2f, 2f);
            SpawnPoint("Villager spawn 3", sVillagerCharacter, sVillager, 4f, 1f);
            SpawnPoint("Squire spawn", sVillagerCharacter, sSquire, 0f, -3f);
            // Id 1 here picks the bandit row from the bandit faction's own list, not the townsfolk
            // row with the same id.
            CharacterSpawnPoint enemy = SpawnPoint("Enemy spawn", sBanditCharacter, sBandit, 30f, 25f, 1);
            // The enemy spawn has SetLeash on and gets a sword in addition to any profession
            // equipment.
            enemy.SetLeash = true;
            enemy.AdditionalEquipment = new[] { sSword };

            Place(sTree, "Tree1", -12f, 8f);
            Place(sTree, "Tree2", -14f, 11f);
            Place(sTree, "Tree3", -11f, 12f);
            Place(sRock, "Rock1", 12f, 10f);
            Place(sRock, "Rock2", 15f, 12f);
            // The wood pile starts with 3 stacks.
            Place(sWood, "Wood pile", -4f, -4f).GetComponent<StackedGatherableComponent>().NumStacks = 3;
            // sStorage, sHouse and sShop are recipe components, so the catalog is fetched from the
            // same object.
            Place(sStorage.GetComponent<CatalogData>(), "Storage", -10f, -8f);
            Place(sHouse.GetComponent<CatalogData>(), "House", 10f, -8f);
            Place(sShop.GetComponent<CatalogData>(), "Shop", 0f, -16f);
            Place(sBed, "Bed", -15f, -12f);
            Place(sFarm, "Farm", -22f, -2f);
            Place(sCampfire, "Campfire", 0f, 8f);
            Place(sBanditCamp, "Bandit camp", 34f, 30f);
            UIContent.CreateEventSystem();

            // The service components are looked up on the Services object and receive the scene
            // objects built above.
            UIService ui = services.GetComponent<UIService>();
            ui.CanvasPrefab = sCanvasPrefab;
            ui.DebugCanvasPrefab = sDebugCanvasPrefab;
            ui.SelectItemDialogPrefab = sSelectItemDialogPrefab;
            ui.RouteDestinationArrow = routeArrow;
            ui.SelectionRectangle = selectionRectangle;
            ui.DefaultTerrainObject = terrain;
            ui.CameraMovementScript = cameraRig;
            ui.GridProjector = gridProjector;
            // The outline effect is added to the main camera, and the HighlightService holds it.
            services.GetComponent<HighlightService>().mOutLineEffectCamera = camera.AddComponent<cakeslice.OutlineEffect>();
            ThumbnailService thumbnails = services.GetComponent<ThumbnailService>();
            thumbnails.ThumbnailCamera = thumbnailCamera.AddComponent<Camera>();
            thumbnails.ThumbnailContainer = thumbnailContainer.transform;
            thumbnails.ThumbnailCameraShader = new Shader();
            services.GetComponent<FogOfWarService>()
                .Set("m_FogRenderer", fog.AddComponent<VolumetricFogAndMist.VolumetricFog>())
                .Set("m_FogOfWarCalculator", fog.AddComponent<FoW.FogOfWar>());

            CharacterDescriptionManager characters = services.GetComponent<CharacterDescriptionManager>();
            characters.Set("m_DefaultCharacterSpawner", sApplicantSpawner);
            // Each TextAsset is a newline-separated list of first names, one list per gender.
            characters.FemaleFirstNames = new TextAsset("Ada\nCora\nEdda\nGreta\nIlse\nKaja\nMira\nNora");
            characters.MaleFirstNames = new TextAsset("Bram\nDane\nFinn\nHugo\nJorn\nLars\nOtto\nPer");
            // Each faction gets its own CSV of predefined characters: the townsfolk for PLAYER and
            // the bandit list for FOREST_NEUTRAL.
            characters.PredefinedCharacters = new[]
            {
                new CharacterDescriptionManager.FactionCharacterDefPair { Faction = FactionType.PLAYER, Characters = new TextAsset(kTownsfolk) },
                new CharacterDescriptionManager.FactionCharacterDefPair { Faction = FactionType.FOREST_NEUTRAL, Characters = new TextAsset(kBandits) },
            };
            TownManager town = services.GetComponent<TownManager>();
            town.EntranceExitPoint = townEntrance.transform;
            // One entry per popularity level: 1 application at the first level, 2 at the second
            // and third, 3 at the fourth.
            town.TownApplicationsPerPopularityLevel = new[] { 1, 2, 2, 3 };
            // The starting stock is 10 wood, 5 stone, 12 food, 2 gold and 1 token. The token's
            // catalog is read from its object.
            services.GetComponent<InventoryManager>().InitialItems = new[]
            {
                Stock(sWood, 10), Stock(sStone, 5), Stock(sFood, 12), Stock(sGold, 2), Stock(sToken.GetComponent<CatalogData>(), 1),
            };
            FactionManager factions = services.GetComponent<FactionManager>();
            // No friendly pairs are given, as an empty array rather than null. The one hostile
            // pair is PLAYER against FOREST_HOSTILE.
            factions.FriendlyFactions = new FactionManager.FactionPair[0];
            factions.HostileFactions = new[] { new FactionManager.FactionPair { FactionA = FactionType.PLAYER, FactionB = FactionType.FOREST_HOSTILE } };
            services.GetComponent<ObjectiveManager>().LevelObjectives = sObjectives;
        }

        /// <summary>
        /// Pairs a catalog entry with a count for the starting inventory.
        /// </summary>
        static Components.Interactions.CatalogDataIntPair Stock(CatalogData item, int count)
        {
            return new Components.Interactions.CatalogDataIntPair { Catalog = item, Value = count };
        }
    }
}
