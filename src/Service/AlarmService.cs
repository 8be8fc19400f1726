/*
 * Schedules callbacks at points of game time, where ticks are milliseconds taken from the
 * date-time service's FormattedDate. AddAlarm and SetAlarmForTime turn an offset in hours into an
 * absolute trigger tick and insert an AlarmData into mQueue, which stays sorted by trigger tick
 * and then by id. Each Update refreshes mLastUpdateTime, pops the due alarms from the front of the
 * queue and runs each callback whose owner still exists. Offsets count from the time stored by
 * ServiceInit or by the latest Update.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Service.DateTime;
using UnityEngine;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class AlarmService : MonoBehaviour, IService
    {
        /// <summary>
        /// Sorts by trigger tick, then by id, so alarms due at the same tick keep a fixed order and
        /// fire in the order they were added.
        /// </summary>
        private class AlarmData : IComparable
        {
            public AlarmCallback mCallback;
            public String mName;
            public long mTriggerTime;
            public GameObject mOwner;

            private int mId;

            public AlarmData(int id, GameObject owner, String name, long triggerTime, AlarmCallback callback)
            {
                mId = id;
                mOwner = owner;
                mName = name;
                mTriggerTime = triggerTime;
                mCallback = callback;
            }

            public int Id
            {
                get { return mId; }
            }
            public int CompareTo(object obj)
            {
                AlarmData otherData = obj as AlarmData;

                int comp = this.mTriggerTime.CompareTo(otherData.mTriggerTime);
                if (comp != 0)
                {
                    return comp;
                }

                //If the time is equal, use the handle as a unique identifier
                comp = this.mId.CompareTo(otherData.mId);
                return comp;
            }
        }

        /// <summary>
        /// Returned by AddAlarm when no alarm was queued; real handles start at 1.
        /// </summary>
        public const int kInvalidAlarmHandle = 0;

        private FormattedDate mLastUpdateTime;
        private long mEarliestTriggerTime;
        private int mNextAlarmHandle = 1;
        private List<AlarmData> mQueue = new List<AlarmData>();

        public void ServiceInit()
        {
            mLastUpdateTime = Services.DateTime.GetFormattedDate();
        }

        public void ServiceStart()
        {
        }

        public int SetAlarmForTime(GameObject owner, String debugname, float hourOfDay, AlarmCallback handler)
        {
            // Example: at hour 22.5 with hourOfDay 6, diff is -16.5 and becomes 7.5 hours; an
            // hourOfDay equal to the current hour gives a full 24 hours.
            float currentHour = mLastUpdateTime.GetHourOfDay();
            float diff = hourOfDay - currentHour;

            if(diff <= 0f)
            {
                //This time has already passed today, so set alarm for tomorrow
                diff += TimeConstants.kHoursPerDay;
            }

            return AddAlarm(owner, debugname, diff, handler);
        }

        public int AddAlarm(GameObject owner, String debugName, float hoursAndMinutes, AlarmCallback handler)
        {
            // Hours become milliseconds: 1.5 hours adds 5,400,000 ticks to the last update's time.
            long triggerTime = mLastUpdateTime.Ticks + (int)(TimeConstants.kMillisecondsPerHour * hoursAndMinutes);
            AlarmData data = new AlarmData(mNextAlarmHandle, owner, debugName, triggerTime, handler);

            // When no equal entry exists, BinarySearch returns the bitwise complement of the
            // insertion point, so inserting at ~index keeps mQueue sorted.
            int index = mQueue.BinarySearch(data);
            if (index < 0)
            {
                //Not found
                mQueue.Insert(~index, data);
                // The handle counter only advances when an alarm is actually queued.
                mNextAlarmHandle++;
                if (triggerTime < mEarliestTriggerTime)
                {
                    mEarliestTriggerTime = triggerTime;
                }
                return data.Id;
            }
            return kInvalidAlarmHandle;
        }

        public bool CancelAlarm(int alarmHandle)
        {
            // A linear search by handle, because the queue is ordered by time and not by id.
            int index = mQueue.FindIndex(x => x.Id == alarmHandle);
            if (index < 0)
            {
                //Ignore not found alarms. It may have already triggered
                return false;
            }
            mQueue.RemoveAt(index);
            return true;
        }

        private void Update()
        {
            mLastUpdateTime = Services.DateTime.GetFormattedDate();

            if (mLastUpdateTime.Ticks >= mEarliestTriggerTime)
            {
                for (int i = 0; i < mQueue.Count; ++i)
                {
                    AlarmData data = mQueue[i];

                    if (data.mTriggerTime <= mLastUpdateTime.Ticks)
                    {
                        // Leaves the queue before its callback runs, which may cancel or add
                        // alarms; the next due alarm then stands at the same index.
                        mQueue.RemoveAt(i--);

                        // A destroyed Unity owner compares equal to null, so its alarm is dropped
                        // without running the callback.
                        if (data.mOwner != null)
                        {
                            try
                            {
                                data.mCallback();
                            }
                            catch (Exception e)
                            {
                                // An exception in one callback is logged and does not stop later
                                // due alarms from running.
                                Debug.LogError("Error while calling callback for alarm timer " + data.mName + ". Error: " + e.Message);
                            }
                        }
                    }
                    else
                    {
                        //Data is ordered by trigger time, no need to go further
                        break;
                    }
                }
            }
        }
    }
}
