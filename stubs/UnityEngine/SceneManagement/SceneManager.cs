// Stand-in for Unity: scenes, built by methods the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int mHandle;

        internal Scene(string name, int handle)
        {
            this.name = name;
            mHandle = handle;
        }

        public string name { get; }
    }

    /// <summary>
    /// A load happens at the end of the frame that asked for it (or at the start of the next
    /// Host.Step when asked between frames): the old scene's objects are destroyed (not the
    /// DontDestroyOnLoad ones), the build method runs with the new scene active and its objects
    /// unwoken, then they are woken in the order they were made.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", -1);
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation operation)> sPendingLoads = new List<(string, AsyncOperation)>();
        static int sLastHandle;

        internal static Scene ActiveScene { get; private set; } = new Scene("Untitled", 0);

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered with Host.RegisterScene.");
                return null;
            }
            var operation = new AsyncOperation();
            sPendingLoads.Add((sceneName, operation));
            return operation;
        }

        internal static void RunPendingLoads()
        {
            while (sPendingLoads.Count > 0)
            {
                var (sceneName, operation) = sPendingLoads[0];
                sPendingLoads.RemoveAt(0);
                Load(sceneName);
                operation.isDone = true;
            }
        }

        static void Load(string sceneName)
        {
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (!go.mDestroyed && go.transform.parent == null && !go.mIsPrefabAsset && go.mScene.mHandle != DontDestroyOnLoadScene.mHandle)
                {
                    Engine.DestroyNow(go);
                }
            }
            Engine.Objects.RemoveAll(go => go.mDestroyed);
            ActiveScene = new Scene(sceneName, ++sLastHandle);
            Engine.Building = true;
            try
            {
                Builders[sceneName]();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            finally
            {
                Engine.Building = false;
            }
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (!go.mDestroyed)
                {
                    Engine.Refresh(go, false);
                }
            }
        }

        internal static void Reset()
        {
            Builders.Clear();
            sPendingLoads.Clear();
            ActiveScene = new Scene("Untitled", 0);
        }
    }
}
