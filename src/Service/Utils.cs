using Assets.Scripts.Components;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using UnityEngine;

namespace Assets.Scripts.Service
{
    /// <summary>
    /// Shared helpers for object ids, components, destruction and interaction queries, plus the
    /// project's layers, tags, mouse buttons, NavMesh areas and build info.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Adds an ObjectIdComponent when the object has none, so every caller gets a real id.
        /// </summary>
        public static long GetObjectId(this GameObject gameObject)
        {
            return gameObject.GetOrAddComponent<ObjectIdComponent>().Id;
        }

        /// <summary>
        /// ObjectManager.kInvalidObjectId when the object has no ObjectIdComponent.
        /// </summary>
        public static long GetObjectIdNoAdd(GameObject gameObject)
        {
            var objectIdComponent = gameObject.GetComponent<ObjectIdComponent>();
            return objectIdComponent != null ? objectIdComponent.Id : ObjectManager.kInvalidObjectId;
        }

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Deactivates the object at once, so nothing later in this frame finds it, and destroys it
        /// at the end of the frame.
        /// </summary>
        public static void DestroyObjectSafe(GameObject gameObject)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
                Object.Destroy(gameObject);
            }
        }

        public static void DestroyImmediateSafe(GameObject gameObject)
        {
            if (gameObject != null)
            {
                Object.DestroyImmediate(gameObject);
            }
        }

        public static Vector3 GetGameObjectUIScreenPosition(this GameObject gameObject, Vector3 offset)
        {
            return Camera.main.WorldToScreenPoint(gameObject.transform.position + offset);
        }

        /// <summary>
        /// A character with no interaction queue cannot take a social; one doing nothing can; one
        /// busy can when its visible interaction's tuning allows it.
        /// </summary>
        public static bool CanBeInterruptedForSocials(GameObject character)
        {
            var queue = character.GetComponent<InteractionQueueComponent>();
            if (queue == null)
            {
                return false;
            }
            Interaction current = queue.CurrentVisibleInteraction;
            return current == null || current.InteractionDefinition.Tuning.CanBeInterruptedForSocials;
        }

        /// <summary>
        /// NONE when the character runs no interaction.
        /// </summary>
        public static Interaction.InteractionPriority GetRunningInteractionPriority(GameObject character)
        {
            var queue = character.GetComponent<InteractionQueueComponent>();
            if (queue == null || queue.RunningInteraction == null)
            {
                return Interaction.InteractionPriority.NONE;
            }
            return queue.RunningInteraction.Priority;
        }

        /// <summary>
        /// False for objects without a profession.
        /// </summary>
        public static bool CanPerformActivity(GameObject character, ProfessionActivity activity)
        {
            var professionComponent = character.GetComponent<ProfessionComponent>();
            return professionComponent != null
                && professionComponent.CurrentProfession != null
                && professionComponent.CurrentProfession.CanPerformActivity(activity);
        }

        /// <summary>
        /// True when the character's visible interaction grants a positive change to the motive.
        /// </summary>
        public static bool CurrentInteractionSatisfiesMotive(GameObject character, Motive motive)
        {
            var queue = character.GetComponent<InteractionQueueComponent>();
            if (queue == null || queue.CurrentVisibleInteraction == null)
            {
                return false;
            }
            return queue.CurrentVisibleInteraction.AddsToMotive(motive);
        }

        /// <summary>
        /// Layer indices, read from the layer names by Init.
        /// </summary>
        public static class Layers
        {
            public static int GameObject;
            public static int IgnoreRaycast;
            public static int NavMeshData;
            public static int Thumbnail;

            public static void Init()
            {
                GameObject = LayerMask.NameToLayer("GameObject");
                IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
                NavMeshData = LayerMask.NameToLayer("NavMeshData");
                Thumbnail = LayerMask.NameToLayer("Thumbnail");
            }

            public static void SetLayerRecursively(UnityEngine.GameObject gameObject, int layer)
            {
                gameObject.layer = layer;
                foreach (Transform child in gameObject.transform)
                {
                    SetLayerRecursively(child.gameObject, layer);
                }
            }
        }

        /// <summary>
        /// Layer masks for physics queries, read from the layer names by Init.
        /// </summary>
        public static class LayersMasks
        {
            public static int GameObject;
            public static int Terrain;
            public static int TerrainLevelModifier;

            public static void Init()
            {
                GameObject = LayerMask.GetMask("GameObject");
                Terrain = LayerMask.GetMask("Terrain");
                TerrainLevelModifier = LayerMask.GetMask("TerrainLevelModifier");
            }
        }

        public static class Tags
        {
            public const string Terrain = "Terrain";
            public const string WallsDownHidden = "WallsDownHidden";
        }

        public static class MouseButtons
        {
            public const int Left = 0;
            public const int Right = 1;
        }

        public static class NavMeshAreas
        {
            // Every NavMesh area.
            public const int ReacheableMask = -1;
        }

        public static class BuildInfo
        {
            public static string Version;

            /// <summary>
            /// The version of the game's assembly.
            /// </summary>
            public static void Init()
            {
                Version = typeof(BuildInfo).Assembly.GetName().Version.ToString();
            }
        }
    }
}
