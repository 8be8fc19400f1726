using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Helpers
{
    /// <summary>
    /// Sits on an InputField. While the field is the selected object, it holds one request in
    /// kKeyboardConsumeRequests, and UIService ignores game input while any request is held.
    /// </summary>
    public class KeyboardInputConsumer : MonoBehaviour
    {
        public static int kKeyboardConsumeRequests;

        private bool mConsuming;

        private void Update()
        {
            EventSystem eventSystem = EventSystem.current;
            bool focused = eventSystem != null && eventSystem.currentSelectedGameObject == gameObject;
            if (focused != mConsuming)
            {
                mConsuming = focused;
                kKeyboardConsumeRequests += focused ? 1 : -1;
            }
        }

        private void OnDisable()
        {
            if (mConsuming)
            {
                mConsuming = false;
                kKeyboardConsumeRequests--;
            }
        }
    }
}
