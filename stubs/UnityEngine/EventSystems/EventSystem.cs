// Stand-in for Unity: EventSystem (selection and the pointer-over state the host sets).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> sEnabledSystems = new List<EventSystem>();

        // Stand-in only: the UI object the host has the pointer over, or null.
        public GameObject pointerOverObject;

        // The most recently enabled event system that is still enabled.
        public static EventSystem current
        {
            get
            {
                sEnabledSystems.RemoveAll(system => system == null);
                return sEnabledSystems.Count > 0 ? sEnabledSystems[sEnabledSystems.Count - 1] : null;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverObject != null;
        }

        protected override void OnEnable()
        {
            sEnabledSystems.Remove(this);
            sEnabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            sEnabledSystems.Remove(this);
        }
    }
}
