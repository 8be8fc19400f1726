// Stand-in for Unity: the host's side of the engine (not a Unity API): scenes, frames and prefab assets.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>The root prefab assets made so far (not destroyed), in creation order.</summary>
        public static IEnumerable<GameObject> PrefabAssets => Engine.PrefabAssets.FindAll(go => !go.mDestroyed);

        /// <summary>Raised at the very end of each frame.</summary>
        internal static event Action FrameEnded;

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Builders[name] = build;
        }

        /// <summary>Advances one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            Engine.Step(deltaTime);
            FrameEnded?.Invoke();
        }

        /// <summary>Destroys every object, scene and prefab asset, forgets the registered scenes and resets Time.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Input.ResetState();
            QuitRequested = false;
        }

        /// <summary>
        /// Makes a prefab asset: in no scene, never woken or updated, skipped by finds. Made with a
        /// parent, it is part of that prefab. A transformType (e.g. RectTransform) replaces its Transform.
        /// </summary>
        public static GameObject CreatePrefab(string name, Transform parent = null, Type transformType = null)
        {
            var go = transformType == null ? new GameObject(name) : new GameObject(name, transformType);
            go.mIsPrefabAsset = true;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            else
            {
                Engine.PrefabAssets.Add(go);
            }
            return go;
        }
    }
}
