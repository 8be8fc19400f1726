// Stand-in for Unity: GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mIsPrefabAsset;
        internal Scene mScene;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>A type deriving from Transform (e.g. RectTransform) replaces the default Transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mTransform = (Transform)Attach(Array.Find(components, typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
            Engine.Register(this);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public GameObject gameObject => this;
        public Transform transform => mTransform;
        /// <summary>
        /// Any string is accepted in this stub. Unity throws a UnityException when the tag is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored in this stub. Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy);

        /// <summary>The scene of the object's root; a prefab asset has none (an invalid scene).</summary>
        public Scene scene
        {
            get
            {
                GameObject root = mTransform.root.gameObject;
                return root.mIsPrefabAsset ? default : root.mScene;
            }
        }

        internal bool IsPrefabAsset => mTransform.root.gameObject.mIsPrefabAsset;

        /// <summary>On a prefab asset this only flips the flag.</summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf != value)
            {
                mActiveSelf = value;
                Engine.Refresh(this, true);
            }
        }

        /// <summary>Adds the [RequireComponent] types that are missing first, then wakes the new component if the object is live.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                if (!require.m_Type0.IsAbstract && GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            // For an abstract type, Activator.CreateInstance throws in this stub, while Unity logs
            // an error and returns null. A second component of a [DisallowMultipleComponent] type
            // is also added here, which Unity refuses.
            Component component = Attach(componentType);
            Engine.RefreshComponent(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Creates a component on this object without waking it.
        internal Component Attach(Type type)
        {
            GameObject saved = Component.sAttachingTo;
            Component.sAttachingTo = this;
            try
            {
                var component = (Component)Activator.CreateInstance(type, true);
                mComponents.Add(component);
                return component;
            }
            finally
            {
                Component.sAttachingTo = saved;
            }
        }

        public Component GetComponent(Type type) => mComponents.Find(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => mComponents.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        /// <summary>Depth first over this object and its children, skipping inactive objects unless includeInactive.</summary>
        /// <summary>The object's own components count even while it is inactive; its children's only when active.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in mTransform)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && t.gameObject.activeInHierarchy)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>Calls methodName (any visibility, no parameter or one that takes value) on every MonoBehaviour of an active object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component component in mComponents.ToArray())
                {
                    MethodInfo method = component is MonoBehaviour ? FindReceiver(component.GetType(), methodName, value) : null;
                    if (method != null)
                    {
                        received = true;
                        Engine.Invoke(component, method, method.GetParameters().Length == 0 ? null : new[] { value });
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!", this);
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        static MethodInfo FindReceiver(Type type, string methodName, object value)
        {
            for (; type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name == methodName && (parameters.Length == 0 || parameters.Length == 1 && (value == null
                        ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value))))
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
