/*
 * Sends the object away once the main camera is within triggerDist of a point offset from it and
 * looks at that point within lookDegrees. Options can also require a clear line of sight and that
 * the camera be in front of the object. After lookAtTimeBeforeEscape it turns toward the escape
 * direction, walks off, sinks into the ground and is disabled 12 s after the move starts.
 */
using System.Collections;
using UnityEngine;

public class PestaGoAway : MonoBehaviour
{
    public float triggerDist = 20f;
    public float lookDegrees = 15f;
    public bool useRaycast = false;
    public bool requireBeInFront = false;
    public float lookAtTimeBeforeEscape = 0.1f;
    public Vector3 localEscapeDir = new Vector3(0,0,-1f);
    public Vector3 localLookPosOffset = new Vector3(0,1.8f,0);
    bool triggered = false;
    Vector3 triggerPos = Vector3.zero;
    /// <summary>
    /// Cosine of the look angle, compared against a dot product; 15 degrees gives about 0.966.
    /// </summary>
    float neededLookCos;

    // Update is called once per frame
    void Update ()
    {
        if (!triggered)
        {
            // Recomputed every frame, so it follows the object's movement and inspector changes.
            UpdateTriggerVariables();

            Transform camT = Camera.main.transform;
            Vector3 toPoint = triggerPos - camT.position;
            // Compares squared lengths to skip a square root; a triggerDist of 20 means under 400.
            if (toPoint.sqrMagnitude < triggerDist * triggerDist)
            {
                float distance = toPoint.magnitude;
                Vector3 toPoint_norm = toPoint.normalized;
                if (Vector3.Dot(camT.forward, toPoint_norm) >= neededLookCos)
                {
                    bool doGoAway = true;
                    if (useRaycast)
                    {
                        LayerMask useMask = LayersAndTags.Terrain_Mask | LayersAndTags.GraphicsCollider_Mask;
                        // With useRaycast set, it stays if the ray toward it hits terrain or a
                        // graphics collider before the full distance.
                        if (Physics.Raycast(camT.position, toPoint_norm, distance, useMask))
                        {
                            doGoAway = false;
                        }
                    }
                    // A dot of 0.9 means the camera must be within about 25.8 degrees of the
                    // object's forward axis.
                    if (requireBeInFront && Vector3.Dot(transform.forward, -toPoint_norm) < 0.9f)
                    {
                        doGoAway = false;
                    }
                    if (doGoAway)
                    {
                        // StartCoroutine runs GoAway up to its first yield at once, so triggered
                        // is set before the next Update.
                        StartCoroutine(GoAway());
                    }
                }
            }
        }
	}

    void UpdateTriggerVariables()
    {
        triggerPos = transform.position + transform.TransformDirection(localLookPosOffset);
        neededLookCos = Mathf.Cos(Mathf.Deg2Rad * lookDegrees);
    }

    public IEnumerator GoAway()
    {
        // Guards against GoAway being started a second time, including from outside through the
        // public method.
        if (triggered)
        {
            yield break;
        }
        triggered = true;

        yield return new WaitForSeconds(lookAtTimeBeforeEscape);

        float startTime = Time.timeSinceLevelLoad;
        float timeToWalk = 2.5f;
        float timeToSink = timeToWalk + 2f;

        Vector3 escapeDir = transform.TransformDirection(localEscapeDir).normalized;

        // Walk off, then sink into the ground

        while (true)
        {
            float timePassed = Time.timeSinceLevelLoad - startTime;
            // The turn rate ramps from 0 to full over about 1.43 s, since the factor is elapsed
            // time times 0.7 clamped to 1.
            transform.rotation = Quaternion.Slerp(
                transform.rotation, 
                Quaternion.LookRotation(escapeDir), 
                Time.deltaTime * Mathf.Clamp01(timePassed * 0.7f));
            if (timePassed >= timeToWalk)
            {
                // After 2.5 s the walk speed ramps from 0 to 1 unit per second over 2 s.
                transform.position += escapeDir * Time.deltaTime * Mathf.Clamp01( (timePassed - timeToWalk) * 0.5f);
            }
            if (timePassed >= timeToSink)
            {
                // After 4.5 s a sinking speed ramps from 0 to 1 unit per second over 5 s, on top
                // of the walk.
                transform.position += Vector3.down * Time.deltaTime * Mathf.Clamp01((timePassed - timeToSink) * 0.2f);
            }
            if (timePassed >= 12f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        gameObject.SetActive(false);
    }
}
