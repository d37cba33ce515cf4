// Stand-in for the Unity engine's selectable UI controls (Selectable, Button, Toggle, InputField): plain holders
// whose events fire as in the engine (Toggle.isOn raises onValueChanged on a change, and so on). No navigation graph exists.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Makes this the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>No layout exists, so there is no neighbour: null.</summary>
        public Selectable FindSelectableOnUp() { return null; }

        /// <summary>No layout exists, so there is no neighbour: null.</summary>
        public Selectable FindSelectableOnDown() { return null; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click: invokes onClick when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        string content = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>Setting a different text raises onValueChanged.</summary>
        public string text
        {
            get { return content; }
            set
            {
                var newText = value ?? "";
                if (content == newText) return;
                content = newText;
                onValueChanged.Invoke(newText);
            }
        }

        /// <summary>A click selects the field.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Select(); }
    }
}
