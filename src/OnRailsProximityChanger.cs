/*
 * Every frame, checks the distance from rails.target to each proximity checker. The first time any
 * checker is closer than range, it pushes its four speed values and LockValues into the OnRails
 * and toggles the listed items. After that it does nothing, since _triggered stays set.
 */
using UnityEngine;
using System;

/// <summary>
/// Triggers an OnRails instance mid-sprint
/// </summary>
public class OnRailsProximityChanger : MonoBehaviour
{
    public OnRails rails;
    /// <summary>
    /// True by default, so rail changer points cannot overwrite the values pushed here.
    /// </summary>
    public bool LockValues = true;

    public Transform[] proximityCheckers;
    public float range;

    public float ConstantSprint;
    public float ConstantWalk;

    public float ControllableSprint;
    public float ControllableWalk;

    bool _triggered;

    [Serializable]
    public class ProxItem
    {
        public UnityEngine.Object Object;
        public bool enable;
    }

    public ProxItem[] items;

    void Update()
    {
        if (_triggered)
            return;

        foreach (var check in proximityCheckers)
        {
            if (Vector3.Distance(check.position, rails.target.transform.position) < range)
            {
                Trigger();
                break;
            }
        }
    }

    void Trigger()
    {
        if (_triggered)
            return;

        rails.ConstantSprint = ConstantSprint;
        rails.ConstantWalk = ConstantWalk;
        rails.ControllableSprint = ControllableSprint;
        rails.ControllableWalk = ControllableWalk;
        rails.lockValues = LockValues;

        // Each item is tried as a GameObject, then as an EventPlay, then as a MonoBehaviour, and
        // only the first match is applied; any other object type is ignored.
        foreach (var item in items)
        {
            GameObject ob = item.Object as GameObject;
            if(ob != null)
            {
                ob.SetActive(item.enable);
                continue;
            }

            EventPlay eventPlay = item.Object as EventPlay;
            if(eventPlay != null)
            {
                // An EventPlay fires only when enable is set; false leaves it untouched.
                if(item.enable)
                eventPlay.TriggerEvent();
                continue;
            }

            MonoBehaviour mono = item.Object as MonoBehaviour;
            if (mono != null)
            { 
                mono.enabled = item.enable;
                continue;
            }
        }

        _triggered = true;
    }
}
