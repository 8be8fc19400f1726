using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Persistence;
using UnityEngine;


namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class DateTimeService : MonoBehaviour, IService, IPersistable
    {
        //This multiplies with deltaTime when calculating game time. Real time is used to calculate actual real time, not game time
        //Quite useful for setting arbitrary speed of the game.
        public float RealTimeToGameTimeMultiplier = 1000;

        public float StartingGameHour = 8;

        private long mRealTimeTicksElapsed;

        //Note: Only ticks exist, no "last" counterpart to time. 
        //We can always retrieve a formatted time from the ticks if we need it
        [PersistedField]
        private long mGameTicksElapsed;

        private int mLastRealTimeDeltaMs;
        private int mLastGameTimeDeltaMs;

        private FormattedDate mCurrentFormattedDate;

        [PersistedField]
        private int mStartingGameTicks = 0;

        public void ServiceInit()
        {
            // Zero means no loaded value, so the configured start hour is applied; 8 gives
            // 28,800,000 ticks.
            if (mStartingGameTicks == 0)
            {
                mStartingGameTicks = (int)(StartingGameHour * TimeConstants.kMillisecondsPerHour);
            }
            mCurrentFormattedDate = new FormattedDate(mStartingGameTicks + mGameTicksElapsed);
        }

        public void ServiceStart()
        {
        }


        private void FixedUpdate()
        {
            // Time.deltaTime inside FixedUpdate returns the fixed timestep; the fraction of a
            // millisecond is dropped each step.
            mLastRealTimeDeltaMs = (int)(Time.deltaTime * TimeConstants.kMillisecondsPerSecond);
            mRealTimeTicksElapsed += mLastRealTimeDeltaMs;

            // Truncated to int per step; with a fixed step of 0.02 s and a multiplier of 1000 that
            // is 20,000 ms.
            mLastGameTimeDeltaMs = (int)(Time.deltaTime * TimeConstants.kMillisecondsPerSecond * RealTimeToGameTimeMultiplier);
            mGameTicksElapsed += mLastGameTimeDeltaMs;

            int prevDays = mCurrentFormattedDate.Days;
            mCurrentFormattedDate = new FormattedDate(mStartingGameTicks + mGameTicksElapsed);
            // Compared against the previous step so the event fires once per day boundary rather
            // than every step.
            if(mCurrentFormattedDate.Days != prevDays)
            {
                //Scanning for day to ensure the event is not triggered every frame
                Services.EventsManager.TriggerEvent(GlobalEventType.kDayChanged, null);
            }
        }

        public FormattedDate GetFormattedDate()
        {
            return mCurrentFormattedDate;
        }

        public float GetHourOfDay()
        {
            return mCurrentFormattedDate.GetHourOfDay();
        }

        public long GameTicksElapsed { get { return mGameTicksElapsed; } }
        public long ReadTimeTicksElapsed { get { return mRealTimeTicksElapsed; } }
    }
}
