// Stand-in for Unity: UnityEvent and UnityAction (run-time listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Run-time listeners are not serialized, so a cloned event starts without them.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> mListeners;

        private List<UnityAction> Listeners => mListeners ??= new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        /// <summary>
        /// Only listeners added in code run here, while Unity's Invoke also calls the persistent
        /// listeners set in the Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        private List<UnityAction<T0>> mListeners;

        private List<UnityAction<T0>> Listeners => mListeners ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
