// Stand-in for UnityEngine.EventSystems (Unity is not rebuilt here): selection, submit and navigation.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface ISubmitHandler { void OnSubmit(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }
        bool moving;

        public GameObject firstSelectedGameObject;

        void Start() { SetSelectedGameObject(firstSelectedGameObject); }
        void OnEnable() { systems.Add(this); }
        void OnDisable() { systems.Remove(this); }

        /// <summary>
        /// No deselect event reaches the previous selection here, unlike Unity. A call made while a
        /// selection is under way is dropped silently, where Unity logs an error.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting || selected == currentSelectedGameObject) return;
            alreadySelecting = true;
            currentSelectedGameObject = selected;
            Send<ISelectHandler>(selected, h => h.OnSelect(new BaseEventData()));
            alreadySelecting = false;
        }

        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (var c in go.GetComponents<MonoBehaviour>())
                if (c is T h && c.isActiveAndEnabled) call(h);
        }

        // What an input module does: one navigation (or slider) step per axis press, and Submit to the selection.
        void Update()
        {
            float x = Input.GetAxisRaw("Horizontal"), y = Input.GetAxisRaw("Vertical");
            bool press = (x != 0 || y != 0) && !moving;
            moving = x != 0 || y != 0;
            var sel = currentSelectedGameObject == null ? null : currentSelectedGameObject.GetComponent<Selectable>();
            bool across = Mathf.Abs(x) > Mathf.Abs(y);
            // A slider takes left and right as a tenth of its range.
            if (press && across && sel is Slider slider)
                slider.value += Mathf.Sign(x) * (slider.maxValue - slider.minValue) / 10f;
            else if (press && sel != null && sel.navigation.mode == Navigation.Mode.Explicit)
            {
                var n = sel.navigation;
                var to = across ? (x > 0 ? n.selectOnRight : n.selectOnLeft) : (y > 0 ? n.selectOnUp : n.selectOnDown);
                if (to != null && to.IsActive()) SetSelectedGameObject(to.gameObject);
            }
            else if (press && !across && sel != null && sel.navigation.mode == Navigation.Mode.Automatic)
            {
                // There is no layout, so hierarchy order stands for screen order: up and down step through the
                // active selectables under the same root.
                var row = new List<Selectable>(sel.transform.root.GetComponentsInChildren<Selectable>()).FindAll(s => s.IsInteractable());
                int i = row.IndexOf(sel) + (y > 0 ? -1 : 1);
                if (i >= 0 && i < row.Count) SetSelectedGameObject(row[i].gameObject);
            }
            if (Input.GetButtonDown("Submit"))
                Send<ISubmitHandler>(currentSelectedGameObject, h => h.OnSubmit(new BaseEventData()));
        }
    }

    public enum EventTriggerType { PointerEnter, PointerClick, Select, Submit }

    /// <summary>
    /// Only Select and Submit entries ever run, since nothing here sends pointer events. Unity's
    /// EventTrigger also fires PointerEnter and PointerClick entries.
    /// </summary>
    public class EventTrigger : MonoBehaviour, ISelectHandler, ISubmitHandler
    {
        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers) if (e.eventID == id) e.callback.Invoke(eventData);
        }

        public void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
    }
}
