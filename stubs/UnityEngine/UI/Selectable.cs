// Stand-in for Unity UI: Selectable, Button, Toggle, Slider and InputField.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [field: SerializeField]
        public bool interactable { get; set; } = true;

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        // True when a click should act: active, enabled and interactable.
        protected bool AcceptsClick()
        {
            // Only this object's own flag counts here, whereas Unity also requires each parent
            // CanvasGroup to allow interaction.
            return isActiveAndEnabled && interactable;
        }

        protected void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField]
        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => mOnClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!AcceptsClick())
            {
                return;
            }

            // Selection happens on click in this stub, while Unity's Button selects on pointer
            // down and ignores clicks from buttons other than the left.
            Select();
            mOnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private bool mIsOn;

        // Setting a new value notifies onValueChanged.
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value)
                {
                    return;
                }

                mIsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!AcceptsClick())
            {
                return;
            }

            Select();
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [field: SerializeField]
        public float value { get; set; }
    }

    public class InputField : Selectable
    {
    }
}
