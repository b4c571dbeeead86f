// Stand-in for UnityEngine.UI (Unity is not rebuilt here): state of the UI components, nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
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
        public enum Mode { None, Explicit }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Navigation navigation;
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
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
        public void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public float value;
        public float maxValue = 1;
    }

    public class Scrollbar : Selectable { }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Scrollbar verticalScrollbar;
        // 1 is the top; there is no layout here, so the position is only stored.
        public float verticalNormalizedPosition = 1;
    }
}
