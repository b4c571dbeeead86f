// Stand-in for UnityEngine.UI (Unity is not rebuilt here): state of the UI components, nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public struct Navigation
    {
        /// <summary>
        /// Unity's Navigation.Mode also has Horizontal and Vertical and numbers its members
        /// differently; this enum has only these three.
        /// </summary>
        public enum Mode { None, Explicit, Automatic }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        /// <summary>
        /// Only the field counts here, while Unity's Selectable also refuses interaction when an
        /// enclosing CanvasGroup does.
        /// </summary>
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, ISubmitHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, ISubmitHandler
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;
        ToggleGroup inGroup;
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                // Switching one on in a group switches the others off.
                if (on && inGroup != null) foreach (Toggle t in inGroup.toggles.ToArray()) if (t != this) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        public ToggleGroup group
        {
            get { return inGroup; }
            set { if (inGroup != null) inGroup.toggles.Remove(this); inGroup = value; if (value != null) value.toggles.Add(this); }
        }
        // A toggle in a group stays on when submitted again.
        public void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !(on && inGroup != null)) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle>();
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float minValue, maxValue = 1;
        float current;
        public float value
        {
            get { return current; }
            set { value = Mathf.Clamp(value, minValue, maxValue); if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    /// <summary>
    /// This Scrollbar has no value, size or onValueChanged, unlike Unity's.
    /// </summary>
    public class Scrollbar : Selectable { }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Scrollbar verticalScrollbar;
        // 1 is the top; there is no layout here, so the position is only stored.
        public float verticalNormalizedPosition = 1;
    }
}
