/*
 * Reports whether a Player-tagged collider is in this object's zone. Awake makes sure there is a
 * kinematic, gravity-free, frozen Rigidbody and turns every child collider into a trigger, so
 * trigger events fire. Enter and stay set Occupied to true and exit sets it to false.
 */
using UnityEngine;

public class MultiTrigger : MonoBehaviour {

    bool _inzone = false;
    float _time = 0;
    string triggerTag = "Player";
    Rigidbody rigidbody;

    public bool Occupied
    {
        get
        {
            return _inzone;
        }
    }

    public float Time
    {
        get
        {
            return _time;
        }
    }

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        if(rigidbody == null)
        {
            rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        rigidbody.isKinematic = true;
        // Freezes position and rotation so the added Rigidbody never moves the object.
        rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationX;
        rigidbody.useGravity = false;

        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach(Collider c in colliders)
        {
            c.isTrigger = true;
        }
    }

    /// <summary>
    /// Sets the flag again on every stay step. If one of two tagged colliders leaves and clears the
    /// flag, the one still inside sets it back on the next physics step.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        if(col.tag == triggerTag)
        {
            _inzone = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if(col.tag == triggerTag)
        {
            _inzone = false;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag == triggerTag)
        {
            _inzone = true;
        }
    }
}
