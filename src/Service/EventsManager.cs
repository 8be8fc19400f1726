/*
 * Dispatches game-wide events to registered GameObjects. Listeners register per event type under
 * their instance id. TriggerEvent delivers at once, while TriggerDelayedEvent only records the
 * type, and the manager's next Update fires it once with null data.
 */
using System.Collections.Generic;
using Assets.Scripts.Service.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class EventsManager : MonoBehaviour, IService
    {
        //Maps from event type to a GameObject instance id to the listening GameObject
        private Dictionary<GlobalEventType, Dictionary<int, GameObject>> mEventListeners = new Dictionary<GlobalEventType, Dictionary<int, GameObject>>();
        /// <summary>
        /// A set, so repeated delayed triggers of one type before Update collapse into a single
        /// event.
        /// </summary>
        private HashSet<GlobalEventType> mDelayedEvents = new HashSet<GlobalEventType>();

        public void ServiceInit()
        {
        }

        public void ServiceStart()
        {
        }

        public void Update()
        {
            List<GlobalEventType> delayedEvents = new List<GlobalEventType>(mDelayedEvents);
            // The set is copied and cleared first, so delayed events triggered by handlers wait
            // for the following Update instead of changing the set mid-loop.
            mDelayedEvents.Clear();
            foreach (GlobalEventType eventType in delayedEvents)
            {
                TriggerEvent(eventType, null);
            }
        }

        public void AddListener(GlobalEventType eventType, GameObject eventListener)
        {
            int goInstanceId = eventListener.GetInstanceID();
            Dictionary <int, GameObject> listenersForType;
            if (!mEventListeners.TryGetValue(eventType, out listenersForType))
            {
                listenersForType = new Dictionary<int, GameObject>();
                mEventListeners[eventType] = listenersForType;
            }

            // Keyed by instance id, so registering the same GameObject twice keeps one entry.
            listenersForType[goInstanceId] = eventListener;
        }

        /// <summary>
        /// Takes the listener's GetInstanceID value, the same key AddListener stores it under.
        /// </summary>
        public void RemoveListener(GlobalEventType eventType, int instanceId)
        {
            Dictionary<int, GameObject> listenersForType;
            if (!mEventListeners.TryGetValue(eventType, out listenersForType))
            {
                return;
            }

            listenersForType.Remove(instanceId);
        }

        /// <summary>
        /// The delayed event version only specifies the type, no other data. This ensures only one event of each type triggers per frame at most.
        /// </summary>
        public void TriggerDelayedEvent(GlobalEventType eventType)
        {
            mDelayedEvents.Add(eventType);
        }

        public void TriggerEvent(GlobalEventType eventType, BaseEventData eventData)
        {
            Dictionary<int, GameObject> listenersForType;
            if (!mEventListeners.TryGetValue(eventType, out listenersForType))
            {
                return;
            }

            //Copy the list to avoid mutation while we iterate
            List<GameObject> listenerList = new List<GameObject>(listenersForType.Values);
            foreach (GameObject go in listenerList)
            {
                // ExecuteEvents.Execute calls OnEvent on every component of the GameObject that
                // implements IGlobalEventHandler.
                ExecuteEvents.Execute<IGlobalEventHandler>(go, eventData, (handler, ed) =>
                {
                    handler.OnEvent(eventType, ed);
                });
            }
        }
    }
}
