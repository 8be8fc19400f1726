// Stand-in for Unity: the engine's registry of objects, its messages and its frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        // Every GameObject made and not yet destroyed, prefab assets too, in creation order.
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> PrefabAssets = new List<GameObject>();
        // True while a scene builds; its objects are woken once the build is done.
        internal static bool Building;
        // Above 0 while Instantiate assembles a clone, which is woken once complete.
        internal static int WakeSuspended;
        static readonly List<(Object target, float time)> sPendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
        static float sFixedTimeOwed;
        static bool sQuitSent;

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
            go.mScene = SceneManager.ActiveScene;
        }

        /// <summary>
        /// Brings the components of go (and of its children when deep) to the state their object
        /// asks for: Awake once and OnEnable when live, OnDisable when no longer. Nothing is woken
        /// while a scene builds or a clone is assembled.
        /// </summary>
        internal static void Refresh(GameObject go, bool deep)
        {
            foreach (Component component in go.mComponents.ToArray())
            {
                RefreshComponent(component);
            }
            if (deep)
            {
                foreach (Transform child in go.transform)
                {
                    Refresh(child.gameObject, true);
                }
            }
        }

        internal static void RefreshComponent(Component component)
        {
            GameObject go = component.gameObject;
            if (component.mDestroyed || go.mDestroyed)
            {
                return;
            }
            if (!component.mAwakeCalled)
            {
                if (Building || WakeSuspended > 0 || !IsLive(go))
                {
                    return;
                }
                component.mAwakeCalled = true;
                Send(component, "Awake");
            }
            bool enabled = IsLive(go) && !component.mDestroying && (!(component is Behaviour behaviour) || behaviour.enabled);
            if (enabled && !component.mOnEnableCalled)
            {
                component.mOnEnableCalled = true;
                Send(component, "OnEnable");
            }
            else if (!enabled && component.mOnEnableCalled)
            {
                component.mOnEnableCalled = false;
                Send(component, "OnDisable");
            }
            if (component is MonoBehaviour mono && (!go.activeInHierarchy || component.mDestroying))
            {
                Coroutine.StopAll(mono, null);
            }
        }

        static bool IsLive(GameObject go) => !go.mDestroyed && !go.mDestroying && go.activeInHierarchy && !go.IsPrefabAsset;

        /// <summary>Sends a message to a MonoBehaviour: its most derived parameterless method of that name.</summary>
        internal static void Send(Component component, string message)
        {
            if (!(component is MonoBehaviour))
            {
                return;
            }
            Type type = component.GetType();
            if (!sMessages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                sMessages[(type, message)] = method;
            }
            if (method != null)
            {
                Invoke(component, method, null);
            }
        }

        /// <summary>Calls a method as the engine does: an exception is logged and the caller goes on.</summary>
        internal static void Invoke(Component component, MethodInfo method, object[] arguments)
        {
            try
            {
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception, component);
            }
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            sPendingDestroys.Add((target, Time.time + delay));
        }

        /// <summary>
        /// Destroys at once: a GameObject with its components and children (first OnDisable, then
        /// OnDestroy on each component that was awoken), a component, or any other Object.
        /// </summary>
        internal static void DestroyNow(Object target)
        {
            if (target == null || target.mDestroying)
            {
                return;
            }
            if (target is Transform transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + transform.name + "'. Destroy the GameObject instead.", transform);
                return;
            }
            var objects = new List<GameObject>();
            if (target is GameObject root)
            {
                CollectHierarchy(root, objects);
            }
            var components = target is Component single ? new List<Component> { single } : new List<Component>();
            foreach (GameObject go in objects)
            {
                go.mDestroying = true;
                components.AddRange(go.mComponents);
            }
            foreach (Component component in components)
            {
                component.mDestroying = true;
                RefreshComponent(component);
            }
            // Every OnDestroy runs while the sibling components can still be found.
            foreach (Component component in components)
            {
                if (component.mAwakeCalled)
                {
                    Send(component, "OnDestroy");
                }
            }
            foreach (Component component in components)
            {
                component.gameObject?.mComponents.RemoveAll(c => ReferenceEquals(c, component));
                component.mDestroyed = true;
            }
            if (target is GameObject destroyedRoot)
            {
                destroyedRoot.transform.Detach();
            }
            foreach (GameObject go in objects)
            {
                go.mDestroyed = true;
            }
            target.mDestroying = true;
            target.mDestroyed = true;
        }

        static void CollectHierarchy(GameObject go, List<GameObject> objects)
        {
            objects.Add(go);
            foreach (Transform child in go.transform)
            {
                CollectHierarchy(child.gameObject, objects);
            }
        }

        // Destroys whatever is due; what OnDestroy destroys in turn goes too.
        static void RunPendingDestroys()
        {
            while (true)
            {
                var due = sPendingDestroys.FindAll(entry => entry.time <= Time.time);
                if (due.Count == 0)
                {
                    break;
                }
                sPendingDestroys.RemoveAll(entry => entry.time <= Time.time);
                foreach (var entry in due)
                {
                    DestroyNow(entry.target);
                }
            }
            Objects.RemoveAll(go => go.mDestroyed);
        }

        /// <summary>One frame: scene load, FixedUpdate steps, Start, Update, coroutines, EngineUpdate, destroys, scene load, quit.</summary>
        internal static void Step(float deltaTime)
        {
            SceneManager.RunPendingLoads();
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.realtimeSinceStartup += deltaTime;
            Time.time += Time.deltaTime;

            RunStarts();
            float frameDelta = Time.deltaTime;
            sFixedTimeOwed += frameDelta;
            while (frameDelta > 0f && Time.fixedDeltaTime > 0f && sFixedTimeOwed >= Time.fixedDeltaTime - 1e-6f)
            {
                sFixedTimeOwed -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendToStarted("FixedUpdate");
            }
            Time.deltaTime = frameDelta;
            RunStarts();
            SendToStarted("Update");
            Coroutine.StepAll();
            foreach (Component component in LiveComponents())
            {
                if (!(component is Behaviour behaviour) || behaviour.enabled)
                {
                    component.EngineUpdate();
                }
            }
            RunPendingDestroys();
            SceneManager.RunPendingLoads();
            if (Host.QuitRequested && !sQuitSent)
            {
                sQuitSent = true;
                foreach (Component component in LiveComponents())
                {
                    Send(component, "OnApplicationQuit");
                }
            }
        }

        // The components of live scene objects, as a snapshot; each is checked again as it is reached.
        static IEnumerable<Component> LiveComponents()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!IsLive(go))
                {
                    continue;
                }
                foreach (Component component in go.mComponents.ToArray())
                {
                    if (!component.mDestroyed && IsLive(go))
                    {
                        yield return component;
                    }
                }
            }
        }

        static void RunStarts()
        {
            foreach (Component component in LiveComponents())
            {
                if (component is MonoBehaviour mono && mono.mOnEnableCalled && !mono.mStartCalled)
                {
                    mono.mStartCalled = true;
                    Send(mono, "Start");
                }
            }
        }

        static void SendToStarted(string message)
        {
            foreach (Component component in LiveComponents())
            {
                if (component is MonoBehaviour mono && mono.mOnEnableCalled && mono.mStartCalled)
                {
                    Send(mono, message);
                }
            }
        }

        /// <summary>Destroys everything (with OnDisable and OnDestroy) and resets the engine's state and Time.</summary>
        internal static void Reset()
        {
            Building = false;
            WakeSuspended = 0;
            // Scene objects go before the prefab assets, which outlive every scene in Unity.
            foreach (bool prefabAssets in new[] { false, true })
            {
                foreach (GameObject go in Objects.ToArray())
                {
                    if (go.transform.parent == null && go.mIsPrefabAsset == prefabAssets)
                    {
                        DestroyNow(go);
                    }
                }
            }
            Objects.Clear();
            PrefabAssets.Clear();
            sPendingDestroys.Clear();
            Coroutine.StopEverything();
            SceneManager.Reset();
            Time.Reset();
            sFixedTimeOwed = 0f;
            sQuitSent = false;
        }
    }
}
