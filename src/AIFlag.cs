/*
 * Stores a boolean with the Time.time of its last actual change, so callers can read how long it
 * has been true, or false.
 */
using UnityEngine;

public class AIFlag {

    private bool isTrue = false;
    private float lastFlipTime = 0f;

    public bool IsTrue { 
        get {
            return isTrue;
        }
        set {
            if(value == isTrue) { return; }
            isTrue = value;
            lastFlipTime = Time.time;
        }
    }


    public float TimeTrueFor { get { return isTrue ? Time.time - lastFlipTime : 0f; } }
    public float TimeSinceTrue { get { return isTrue ? 0f : Time.time - lastFlipTime; } }
}
