using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can read the latest aim direction; with several instances, the last
    /// Update wins.
    /// </summary>
    public static Vector3 LookDirection = Vector3.forward;

    public Character character;
    public Transform flashlightTarget;

    float distance;
    float smoothDistanceVelocity;

    float maxDistance = 60f;
    float minDistance = 2.5f;
    float castRadius = 0.4f;
    LayerMask lookAtMask = LayersAndTags.AllSeeableLayers_Mask | LayersAndTags.Enemy_Mask;
    float smoothTime = 0.4f;

    void Update()
    {
        // We want to look up/right at about a 6/3 degree angle to make the flashlight be directed to the body instead of the head/arm
        Vector3 directionUp = (Quaternion.AngleAxis(6, transform.right) * Quaternion.AngleAxis(-3, transform.up) * transform.forward);

        LookDirection = directionUp.normalized;

        // Above a certain threshold of downward angle we reduce the minDistance so that they don't hit their own body when looking down
        minDistance = Mathf.Lerp(2f, 3f, Mathf.Clamp01(Vector3.Dot(LookDirection, Vector3.down)));

        // Raycast from CameraCenter in the look direction to find a good look at target
        RaycastHit hit = new RaycastHit();
        float newDistance = maxDistance;

        // The cast covers maxDistance minus minDistance; on a miss, the target stays at 60.
        if (Physics.SphereCast(transform.position, castRadius, LookDirection, out hit, maxDistance - minDistance, lookAtMask))
        {
            // Clamping keeps the target at least minDistance away, so it does not fall inside
            // close geometry.
            newDistance = Mathf.Clamp(hit.distance, minDistance, maxDistance);
        }

        // We smooth the distance so when the camera passes a wall we don't instantly point through it behind us
        distance = Mathf.SmoothDamp(distance, newDistance, ref smoothDistanceVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);

        Vector3 lookAtTarget = transform.position + (LookDirection * distance);
        Debug.DrawLine(lookAtTarget, transform.position + (transform.forward * distance));

        if (character != null)
        {
            // The false argument is passed through to SetLookAtTarget unchanged.
            character.SetLookAtTarget(lookAtTarget, false);
        }

        if (flashlightTarget != null)
        {
            flashlightTarget.position = lookAtTarget;
        }
    }
}
