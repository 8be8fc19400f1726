// Stand-in for Unity: coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine. A yielded IEnumerator (CustomYieldInstruction too) runs nested at
    /// once; null waits a frame; WaitForSeconds waits scaled time; a Coroutine waits for its end;
    /// an AsyncOperation waits for isDone.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> sRunning = new List<Coroutine>();

        readonly MonoBehaviour mOwner;
        readonly IEnumerator mRoutine;
        readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        object mWaitingFor;
        bool mDone;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoutine = routine;
            mStack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            sRunning.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal void Stop() => mDone = true;

        // Stops the owner's coroutines started with routine, or all of them when routine is null.
        internal static void StopAll(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in sRunning)
            {
                if (ReferenceEquals(coroutine.mOwner, owner) && (routine == null || coroutine.mRoutine == routine))
                {
                    coroutine.mDone = true;
                }
            }
        }

        internal static void StopEverything() => sRunning.Clear();

        bool Ready
        {
            get
            {
                switch (mWaitingFor)
                {
                    case float time: return Time.time >= time;
                    case Coroutine other: return other.mDone;
                    case AsyncOperation operation: return operation.isDone;
                    default: return true;
                }
            }
        }

        /// <summary>Resumes every coroutine whose wait is over, after Update.</summary>
        internal static void StepAll()
        {
            foreach (Coroutine coroutine in sRunning.ToArray())
            {
                if (!coroutine.mDone && coroutine.Ready)
                {
                    coroutine.Advance();
                }
            }
            sRunning.RemoveAll(coroutine => coroutine.mDone);
        }

        // Runs until the next wait or the end; a coroutine waiting for this one resumes at its end.
        void Advance()
        {
            while (!mDone)
            {
                IEnumerator top = mStack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception, mOwner);
                    mDone = true;
                    return;
                }
                if (mDone)
                {
                    return;
                }
                if (!moved)
                {
                    mStack.Pop();
                    mDone = mStack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    mStack.Push(nested);
                    continue;
                }
                mWaitingFor = current is WaitForSeconds wait ? Time.time + wait.mSeconds : current;
                return;
            }
            foreach (Coroutine waiting in sRunning.ToArray())
            {
                if (!waiting.mDone && waiting.mWaitingFor == this)
                {
                    waiting.Advance();
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    /// <summary>A yield instruction that is itself an IEnumerator: MoveNext returns keepWaiting.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;

        public WaitUntil(Func<bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool keepWaiting => !mPredicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;

        public WaitWhile(Func<bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool keepWaiting => mPredicate();
    }

    /// <summary>The progress of an asynchronous scene load.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
