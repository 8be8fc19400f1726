/*
 * Spreads autonomy work across frames once a start delay in game time has passed. Each Update
 * pings at most one queued AutonomyComponent. Then, once the motive update interval has elapsed,
 * it calls PeriodicUpdate on registered objects, resuming from the index where the previous frame
 * stopped. ServiceStart converts the minute settings into ticks, so those settings take effect
 * only after it runs.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Service.DateTime;
using UnityEngine;

namespace Assets.Scripts.Service
{
	[DisallowMultipleComponent]
	public class AutonomySchedulerService : MonoBehaviour, IService
	{
		public interface IPeriodicallyUpdate
		{
			void PeriodicUpdate();
		}

		public int GameMinutesBeforeStarting = 5;
		public int ObjectSpawnWaitBeforeQueuingAutonomy = 5;
		public int GameMinutesBetweenMotiveUpdates = 15;
		
		private const float kMaxTimePerUpdate = 0.2f;
		
		private List<AutonomyComponent> mQueue = new List<AutonomyComponent>();
		private List<IPeriodicallyUpdate> mPeriodicallyUpdatedObjects = new List<IPeriodicallyUpdate>();

		private int mTicksBeforeStarting;
		private int mTicksBetweenMotiveUpdates;

		private long mLastDesireUpdateTime;
		private int mLastDesireUpdateIndex;

		public AutonomySchedulerService()
		{
			
		}
		
		public void ServiceInit()
        {
        }

        public void ServiceStart()
        {
            mTicksBeforeStarting = GameMinutesBeforeStarting * TimeConstants.kMillisecondsPerMinute;
			mTicksBetweenMotiveUpdates = GameMinutesBetweenMotiveUpdates * TimeConstants.kMillisecondsPerMinute;
        }

        public void RegisterPeriodicUpdate(IPeriodicallyUpdate obj)
        {
            mPeriodicallyUpdatedObjects.Add(obj);
        }

        public void UnRegisterPeriodicUpdate(IPeriodicallyUpdate obj)
        {
            mPeriodicallyUpdatedObjects.Remove(obj);
        }
        
		public void Schedule(AutonomyComponent autonomy)
		{
			// Duplicates are ignored, so a component waits in the queue at most once until it is
			// pinged.
			if (!mQueue.Contains(autonomy))
			{
				mQueue.Add(autonomy);
			}
		}

		private void Update()
		{
			if (Services.DateTime.GameTicksElapsed < mTicksBeforeStarting)
			{
				return;
			}

			var startRealTime = Time.realtimeSinceStartup;

			// Null entries, such as destroyed components, are dropped without using up the frame.
			// The first live entry is pinged and the loop stops; an exception from Ping is logged
			// so the scheduler keeps running.
			while (mQueue.Count > 0)
			{
				var autonomy = mQueue[0];
				mQueue.RemoveAt(0);
				if (autonomy != null)
				{
					try
					{
						autonomy.Ping();
					}
					catch (System.Exception e)
					{
						Debug.LogError("Exception occured while running autonomy scheduler: " + e);
					}
					break;	//	Only one per frame
				}
			}

			var currGameTime = Services.DateTime.GameTicksElapsed;

			if (currGameTime - mLastDesireUpdateTime > mTicksBetweenMotiveUpdates)
			{
				// Wraps to the start after a completed pass, or when unregistering has shrunk the
				// list below the saved index.
				if (mLastDesireUpdateIndex >= mPeriodicallyUpdatedObjects.Count)
				{
					mLastDesireUpdateIndex = 0;
				}
				while (mLastDesireUpdateIndex < mPeriodicallyUpdatedObjects.Count && Time.realtimeSinceStartup - startRealTime < kMaxTimePerUpdate)
				{
					mPeriodicallyUpdatedObjects[mLastDesireUpdateIndex].PeriodicUpdate();
					startRealTime = Time.realtimeSinceStartup;
					mLastDesireUpdateIndex++;
				}
				// The update time is recorded only when the whole list has been visited. A pass
				// that stops early resumes at the saved index on the next frame.
				if (mLastDesireUpdateIndex >= mPeriodicallyUpdatedObjects.Count)
				{
					mLastDesireUpdateTime = currGameTime;
				}
			}
		}
	}
}
