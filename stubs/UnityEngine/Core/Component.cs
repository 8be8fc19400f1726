// Stand-in for Unity: Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        // The object AddComponent is creating a component for, so that the constructor can attach it.
        [ThreadStatic] internal static GameObject sAttachingTo;

        readonly GameObject mGameObject;
        internal bool mAwakeCalled;
        internal bool mOnEnableCalled;

        public Component()
        {
            mGameObject = sAttachingTo;
        }

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject.transform;

        public string tag
        {
            get => mGameObject.tag;
            set => mGameObject.tag = value;
        }

        internal override string GetName() => mGameObject != null ? mGameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if (mGameObject != null)
            {
                mGameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => mGameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => mGameObject.SendMessage(methodName, value, options);

        /// <summary>
        /// Called once a frame, after Update and the coroutines, on every component of an active
        /// scene object, except disabled Behaviours. Stand-in components override it.
        /// </summary>
        internal virtual void EngineUpdate()
        {
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool mEnabled = true;

        /// <summary>Setting it sends OnEnable or OnDisable when the object is live.</summary>
        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    if (gameObject != null)
                    {
                        Engine.RefreshComponent(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => mEnabled && gameObject.activeInHierarchy && !gameObject.IsPrefabAsset;
    }

    /// <summary>
    /// The engine sends Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnDestroy and
    /// OnApplicationQuit to the most derived method of that name, of any visibility.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool mStartCalled;

        /// <summary>Runs routine at once up to its first yield; null if the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!gameObject.activeInHierarchy || gameObject.IsPrefabAsset)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!", this);
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine) => Coroutine.StopAll(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
