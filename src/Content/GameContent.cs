// Content: the project's layers, its prefab assets and tuning definitions, and its two scenes,
// built in plain C# (what Unity keeps in the project settings, prefab and scene files).
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Tuning;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Content
{
    public static partial class GameContent
    {
        public const string TitleSceneName = "TitleScreen";
        public const string LevelSceneName = "Level1";

        const int kGameObjectLayer = 8;
        const int kTerrainLayer = 9;

        /// <summary>
        /// Names the layers, makes every prefab asset and registers the scenes. Call it once after
        /// each Host.Reset, before the first scene loads.
        /// </summary>
        public static void Register()
        {
            LayerMask.SetLayerName(kGameObjectLayer, "GameObject");
            LayerMask.SetLayerName(kTerrainLayer, "Terrain");
            LayerMask.SetLayerName(10, "TerrainLevelModifier");
            LayerMask.SetLayerName(11, "NavMeshData");
            LayerMask.SetLayerName(12, "Thumbnail");

            BuildInteractions();
            BuildMotivesAndBuffs();
            BuildItems();
            BuildWorldObjects();
            BuildProfessions();
            BuildCharacters();
            BuildGlobalGameData();
            BuildUIPrefabs();

            Host.RegisterScene(TitleSceneName, BuildTitleScreen);
            Host.RegisterScene(LevelSceneName, BuildLevel);
        }

        /// <summary>A tuning prefab asset that ResourceDB and saves find by its name.</summary>
        static T Asset<T>(string name) where T : Component
        {
            GameObject prefab = ContentUtil.Prefab(name);
            prefab.AddComponent<ResourceDBNameComponent>().SetResourceName(name);
            return prefab.AddComponent<T>();
        }

        static Sprite Icon(string name)
        {
            return new Sprite { name = name };
        }

        static Material Blank()
        {
            return new Material((Shader)null);
        }

        /// <summary>
        /// A world object prefab: a box collider on the GameObject layer standing on the ground, a
        /// blank renderer, and the interactions it offers.
        /// </summary>
        static GameObject Template(string name, Vector3 size, params InteractionDefinition[] offered)
        {
            GameObject template = ContentUtil.Prefab(name);
            template.layer = kGameObjectLayer;
            BoxCollider box = template.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0f, size.y / 2f, 0f);
            template.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            template.AddComponent<InteractionProviderComponent>().Set("m_Interactions", new List<InteractionDefinition>(offered));
            return template;
        }

        /// <summary>
        /// A catalog entry whose canonical instance is the template. The template refers back to
        /// the entry, so its clones know their catalog as soon as they wake.
        /// </summary>
        static CatalogData Catalog(string name, string label, PersistableParentType parentType, GameObject template, bool canBePickedUp = false)
        {
            CatalogData catalog = Asset<CatalogData>(name);
            catalog.LocalizedName = label;
            catalog.DefaultParentType = parentType;
            catalog.CanonicalInstance = template;
            catalog.CanBePickedUp = canBePickedUp;
            template.AddComponent<CatalogReferenceComponent>().Catalog = catalog;
            return catalog;
        }

        static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
        {
            GameObject child = ContentUtil.Prefab(name, parent.transform);
            child.transform.localPosition = new Vector3(x, y, z);
            return child;
        }
    }
}
