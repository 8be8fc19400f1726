using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Events;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Runs an actor's interactions one at a time, highest priority first (first come first served
    /// among equals). The head interaction first runs any posture transitions it needs, then its
    /// Run() as a coroutine on the actor, checked every frame for a pending exception and a
    /// destroyed actor or target. A higher-priority arrival asks the running one to end with
    /// HIGHER_PRIORITY_NEXT; the interaction notices that itself. While the queue is empty the
    /// actor's autonomy is told so, after the finished interaction's tuned wait.
    /// </summary>
    [DisallowMultipleComponent]
    public class InteractionQueueComponent : MonoBehaviour
    {
        // A head that still needs a posture change after this many transitions fails.
        private const int kMaxTransitions = 3;

        private List<Interaction> mQueue = new List<Interaction>();
        private Interaction mCurrent;
        private Interaction mRunning;
        private Coroutine mRunningCoroutine;
        private bool mRunFinished;
        private int mTransitionCount;
        private long mAutonomyDueTicks;
        private AutonomyComponent mAutonomy;

        /// <summary>
        /// The head interaction, also while a posture transition runs for it.
        /// </summary>
        public Interaction CurrentVisibleInteraction
        {
            get { return mCurrent; }
        }

        /// <summary>
        /// The interaction whose Run() is going on: the head or its posture transition.
        /// </summary>
        public Interaction RunningInteraction
        {
            get { return mRunning; }
        }

        /// <summary>
        /// Queues an interaction that can run now (ShouldRun). A user-directed one is reported to
        /// the actor's autonomy as the last command.
        /// </summary>
        public bool Add(Interaction interaction)
        {
            if (interaction == null || !interaction.ShouldRun())
            {
                return false;
            }

            interaction.OnQueued();
            int index = 0;
            while (index < mQueue.Count && mQueue[index].Priority >= interaction.Priority)
            {
                index++;
            }
            mQueue.Insert(index, interaction);

            if (interaction.Priority == Interaction.InteractionPriority.USER_DIRECTED && GetAutonomy() != null)
            {
                GetAutonomy().OnUserQueuedCommand(interaction.InteractionDefinition, interaction.Data);
            }

            if (mCurrent != null && interaction.Priority > mCurrent.Priority)
            {
                mCurrent.AddExitReason(Interaction.ExitReason.HIGHER_PRIORITY_NEXT);
                if (mRunning != null && mRunning != mCurrent)
                {
                    mRunning.AddExitReason(Interaction.ExitReason.HIGHER_PRIORITY_NEXT);
                }
            }

            OnQueueChanged();
            return true;
        }

        /// <summary>
        /// True when an interaction of this definition is queued, at the head or running.
        /// </summary>
        public bool HasInteraction(InteractionDefinition definition)
        {
            if ((mCurrent != null && mCurrent.InteractionDefinition == definition)
                || (mRunning != null && mRunning.InteractionDefinition == definition))
            {
                return true;
            }

            return mQueue.Exists(queued => queued.InteractionDefinition == definition);
        }

        private void Start()
        {
            mAutonomyDueTicks = Services.DateTime.GameTicksElapsed
                + Services.AutonomyScheduler.ObjectSpawnWaitBeforeQueuingAutonomy * TimeConstants.kMillisecondsPerMinute;
        }

        private void Update()
        {
            if (mRunning != null)
            {
                if (!mRunFinished && !StopIfInvalid(mRunning))
                {
                    return;
                }
                OnRunEnded();
            }

            if (mCurrent == null && mQueue.Count > 0)
            {
                mCurrent = mQueue[0];
                mQueue.RemoveAt(0);
                mTransitionCount = 0;
            }

            if (mCurrent != null)
            {
                StartCurrent();
            }
            else if (GetAutonomy() != null && Services.DateTime.GameTicksElapsed >= mAutonomyDueTicks)
            {
                GetAutonomy().OnInteractionQueueEmpty();
            }
        }

        /// <summary>
        /// Whatever was going on ends unsuccessfully; the queued interactions wait.
        /// </summary>
        private void OnDisable()
        {
            if (Services.IsShuttingDown)
            {
                return;
            }

            if (mRunning != null)
            {
                if (!mRunFinished)
                {
                    StopCoroutine(mRunningCoroutine);
                    mRunning.AddExitReason(Interaction.ExitReason.GENERIC_FAILURE);
                }
                OnRunEnded();
            }

            if (mCurrent != null)
            {
                mCurrent.AddExitReason(Interaction.ExitReason.GENERIC_FAILURE);
                EndCurrent();
            }
        }

        /// <summary>
        /// Stops the running interaction when its reference, actor or target was destroyed.
        /// Returns false while it goes on. Test() gates the start only (ShouldRun, before RUNNING):
        /// a running social changes what its own Test reads (the target's queue, its profession).
        /// </summary>
        private bool StopIfInvalid(Interaction interaction)
        {
            if (interaction.GetPendingException() != null || !interaction.Data.IsStillValid())
            {
                interaction.AddExitReason(Interaction.ExitReason.TARGET_DESTROYED);
            }
            else
            {
                return false;
            }

            StopCoroutine(mRunningCoroutine);
            return true;
        }

        /// <summary>
        /// Starts the head's next posture transition, or the head itself once its posture fits.
        /// A head that may not run, or whose transition failed, ends unrun.
        /// </summary>
        private void StartCurrent()
        {
            if (mCurrent.HasAnyExitReason || !mCurrent.ShouldRun())
            {
                EndCurrent();
                return;
            }

            if (!mCurrent.RequiresPostureTransition())
            {
                StartRunning(mCurrent);
                return;
            }

            Interaction transition = mTransitionCount < kMaxTransitions ? mCurrent.GetTransition() : null;
            if (transition == null)
            {
                mCurrent.OnTransitionFailed();
                EndCurrent();
                return;
            }

            mTransitionCount++;
            mCurrent.OnTransitioning();
            StartRunning(transition);
        }

        private void StartRunning(Interaction interaction)
        {
            mRunning = interaction;
            mRunFinished = false;
            interaction.CallStart();
            interaction.SetRunning();
            OnQueueChanged();
            mRunningCoroutine = StartCoroutine(RunToEnd(interaction));
        }

        private IEnumerator RunToEnd(Interaction interaction)
        {
            yield return interaction.Run();
            mRunFinished = true;
        }

        /// <summary>
        /// Ends the interaction whose run is over. A run that reached its end with no exit reason
        /// is a success. A failed transition fails its head.
        /// </summary>
        private void OnRunEnded()
        {
            Interaction ended = mRunning;
            mRunning = null;
            if (mRunFinished && !ended.HasAnyExitReason)
            {
                ended.AddExitReason(Interaction.ExitReason.SUCCESS);
            }

            if (ended == mCurrent)
            {
                EndCurrent();
                return;
            }

            if (!ended.IsSuccess)
            {
                mCurrent.OnTransitionFailed();
            }
            Finish(ended);
        }

        private void EndCurrent()
        {
            Interaction ended = mCurrent;
            mCurrent = null;
            Finish(ended);
        }

        /// <summary>
        /// Completes and exits the interaction, then queues its continuations next, ahead of the
        /// queued interactions of the same or lower priority and in the order they were pushed.
        /// </summary>
        private void Finish(Interaction interaction)
        {
            interaction.CallComplete();
            interaction.CallExit();
            interaction.OnRemovedFromQueue();

            List<Interaction> continuations;
            if (interaction.TransferContinuations(out continuations))
            {
                for (int i = continuations.Count - 1; i >= 0; i--)
                {
                    Interaction continuation = continuations[i];
                    continuation.OnQueued();
                    int index = 0;
                    while (index < mQueue.Count && mQueue[index].Priority > continuation.Priority)
                    {
                        index++;
                    }
                    mQueue.Insert(index, continuation);
                }
            }

            mAutonomyDueTicks = Services.DateTime.GameTicksElapsed
                + interaction.InteractionDefinition.Tuning.MinutesAfterFinishBeforeRunAutonomy * TimeConstants.kMillisecondsPerMinute;
            OnQueueChanged();
        }

        private void OnQueueChanged()
        {
            Services.EventsManager.TriggerEvent(GlobalEventType.kInteractionQueueChanged, new GameObjectEventData(gameObject));
        }

        // Fetched on use: the AutonomyComponent is added after this component, which it requires.
        private AutonomyComponent GetAutonomy()
        {
            if (mAutonomy == null)
            {
                mAutonomy = GetComponent<AutonomyComponent>();
            }
            return mAutonomy;
        }
    }
}
