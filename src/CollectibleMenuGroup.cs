using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// A foldable header in a CollectionPanel. Submitting or clicking the header opens or closes its
/// items; selecting the header or an item scrolls the panel to it.
/// </summary>
public class CollectibleMenuGroup : MonoBehaviour
{
    public CollectionPanel panel;
    public Selectable selector;
    public int hierarchyIndex;
    public bool Open;
    public List<CollectibleMenuItem> items = new List<CollectibleMenuItem>();

    void Start()
    {
        AddTrigger(selector, EventTriggerType.Select, () => panel.SetItem(hierarchyIndex));
        AddTrigger(selector, EventTriggerType.Submit, Toggle);
        AddTrigger(selector, EventTriggerType.PointerClick, Toggle);
        foreach (var item in items)
        {
            var captured = item;
            AddTrigger(item.Selectable, EventTriggerType.Select, () =>
            {
                panel.SetItem(captured.hierarchyIndex);
                captured.Show(panel);
            });
        }
        ShowItems();
    }

    public void Toggle()
    {
        Open = !Open;
        ShowItems();
        // The visible rows changed, so keep the header in view at its new position.
        panel.SetItem(hierarchyIndex);
    }

    private void ShowItems()
    {
        foreach (var item in items)
            item.Selectable.gameObject.SetActive(Open);
        panel.SetNavigation();
    }

    private static void AddTrigger(Selectable target, EventTriggerType type, System.Action action)
    {
        EventTrigger trigger = target.GetComponent<EventTrigger>();
        if (trigger == null)
            trigger = target.gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry()
        {
            eventID = type
        };
        entry.callback.AddListener((eventData) => action());
        trigger.triggers.Add(entry);
    }
}
