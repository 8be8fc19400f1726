// Stand-in for Unity: Animator parameters and states, with StateMachineBehaviour callbacks; nothing is posed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // Play enters any named state on the animator's next update; a behaviour gets the enter callback
    // of the state it sits on (or of every state). Triggers read true until the next animator update.
    public class Animator : Behaviour
    {
        public AnimatorCullingMode cullingMode;

        // After Instantiate these are the prefab's, until OwnBehaviours gives this animator its own copies.
        [SerializeField] private List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        private bool mOwnsBehaviours;
        // The state each behaviour sits on, by index; null for every state.
        [SerializeField] private List<string> m_BehaviourStates = new List<string>();

        private readonly Dictionary<string, int> mIntegers = new Dictionary<string, int>();
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
        private readonly HashSet<string> mSetTriggers = new HashSet<string>();
        private string mPendingState;

        public void SetInteger(string name, int value) { mIntegers[name] = value; }
        public int GetInteger(string name) { return mIntegers.TryGetValue(name, out int value) ? value : 0; }
        public void SetFloat(string name, float value) { mFloats[name] = value; }
        public void SetBool(string name, bool value) { mBools[name] = value; }
        public bool GetBool(string name) { return mBools.TryGetValue(name, out bool value) && value; }

        public void SetTrigger(string name)
        {
            mBools[name] = true;
            mSetTriggers.Add(name);
        }

        // The state is entered on the animator's next update.
        public void Play(string stateName)
        {
            mPendingState = stateName;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            OwnBehaviours();
            return m_Behaviours.OfType<T>().ToArray();
        }

        // Stand-in only: attaches a behaviour to a state, or to every state (in Unity they sit on the controller's states).
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            OwnBehaviours();
            m_Behaviours.Add(behaviour);
            m_BehaviourStates.Add(stateName);
        }

        internal override void EngineUpdate()
        {
            foreach (string trigger in mSetTriggers)
            {
                mBools[trigger] = false;
            }
            mSetTriggers.Clear();

            if (mPendingState != null)
            {
                string state = mPendingState;
                mPendingState = null;
                OwnBehaviours();
                StateMachineBehaviour[] behaviours = m_Behaviours.ToArray();
                for (int i = 0; i < behaviours.Length; i++)
                {
                    if (i >= m_BehaviourStates.Count || m_BehaviourStates[i] == null || m_BehaviourStates[i] == state)
                    {
                        behaviours[i].OnStateEnter(this, new AnimatorStateInfo(), 0);
                    }
                }
            }
        }

        // Like Unity, each animator runs its own instances of the behaviours.
        private void OwnBehaviours()
        {
            if (!mOwnsBehaviours)
            {
                mOwnsBehaviours = true;
                for (int i = 0; i < m_Behaviours.Count; i++)
                {
                    m_Behaviours[i] = CopyBehaviour(m_Behaviours[i]);
                }
            }
        }

        // A new instance with the original's serialized fields (public or [SerializeField]) copied shallowly.
        private static StateMachineBehaviour CopyBehaviour(StateMachineBehaviour original)
        {
            StateMachineBehaviour copy = (StateMachineBehaviour)Activator.CreateInstance(original.GetType(), true);
            for (Type type = original.GetType(); type != typeof(StateMachineBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                    {
                        field.SetValue(copy, field.GetValue(original));
                    }
                }
            }
            copy.name = original.name;
            return copy;
        }
    }
}
