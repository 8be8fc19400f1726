// Stand-in for Unity: Object, the base of everything the engine owns.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed Object equals null and is false, as in Unity. Destroy takes effect at the end
    /// of the frame, DestroyImmediate at once.
    /// </summary>
    public class Object
    {
        static int sNextInstanceId;

        readonly int mInstanceId = ++sNextInstanceId;
        string mName = "";
        internal bool mDestroyed;
        internal bool mDestroying;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => mName;
        internal virtual void SetName(string value) => mName = value;

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => mInstanceId;

        public override int GetHashCode() => mInstanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && mDestroyed;
        public override string ToString() => mDestroyed ? "null" : $"{name} ({GetType().FullName})";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        /// <summary>Destroys obj at the end of the frame, or t seconds (scaled time) later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Keeps the object's root out of the scene unloads of later scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object, Unity only logs a warning and keeps nothing, since it works only
            // on root GameObjects. This stub moves the child's root instead.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.mScene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>The live objects of type T on active scene objects (no prefab assets), in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.Objects)
            {
                if (go.mDestroyed || go.IsPrefabAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T match)
                {
                    found.Add(match);
                }
                foreach (Component component in go.mComponents)
                {
                    if (component is T componentMatch && !component.mDestroyed)
                    {
                        found.Add(componentMatch);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
