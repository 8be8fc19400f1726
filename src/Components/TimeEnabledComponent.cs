using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Timed component used to toggle scene objects in a timely manner
    /// </summary>
    public class TimeEnabledComponent : MonoBehaviour
    {
        /// <summary>
        /// Defines when toggle should happen
        /// </summary>
        public float StartHour, EndHour;

        /// <summary>
        /// Object to toggle
        /// </summary>
        public GameObject ObjectToToggle;

        /// <summary>
        /// Defines whether object should be toggled on or off
        /// </summary>
        public bool IsActiveDuringHours = true;

        private int mAlarmHandle = 0;
        private bool mStarted = false;

        private void Start()
        {
            mStarted = true;

            // Account for situation where OnEnable was called before digital clock is initialized
            if (isActiveAndEnabled)
            {
                // OnEnable runs before Start the first time, when it returns early, so it is
                // replayed here once setup is complete.
                OnEnable();
            }
        }

        private void OnEnable()
        {
            if (!mStarted)
            {
                return;
            }

            // Add a quick validation
            if (StartHour > EndHour)
            {
                float temp = EndHour;
                EndHour = StartHour;
                StartHour = temp;

                IsActiveDuringHours = !IsActiveDuringHours;
            }

            // Applies the state for the current hour and schedules the next boundary.
            OnAlarm();
        }

        public void OnAlarm()
        {
            if (ObjectToToggle == null)
            {
                return;
            }

            // detect hours passed
            float hourOfDay = Services.DateTime.GetHourOfDay();
            float nextAlarmHour = StartHour;
            // The window includes its start and excludes its end; at 6 with window 6 to 22 the
            // object is in the window.
            if ((hourOfDay >= StartHour) &&
                (hourOfDay < EndHour))
            {
                ObjectToToggle.SetActive(IsActiveDuringHours);
                nextAlarmHour = EndHour;
            }
            else
            {
                ObjectToToggle.SetActive(!IsActiveDuringHours);
            }

            // Each alarm re-arms the next one, alternating between the start and end boundary. The
            // handle is overwritten without cancelling the previous one.
            mAlarmHandle = Services.AlarmService.SetAlarmForTime(ObjectToToggle, "TimeEnabledComponent Alarm for " + this.gameObject.name, nextAlarmHour, OnAlarm);
        }

        private void OnDisable()
        {
            if (mAlarmHandle != 0)
            {
                Services.AlarmService.CancelAlarm(mAlarmHandle);
                mAlarmHandle = 0; // don't cancel it again effectively
            }
        }

        public bool IsEnabled()
        {
            // Reports the toggled object's hierarchy state, which also depends on its parents.
            return ObjectToToggle.activeInHierarchy;
        }
    }
}
