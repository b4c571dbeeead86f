using UnityEngine;

/// <summary>
/// A noise made at the source's position, audible within range for duration seconds from its
/// creation.
/// </summary>
public class AISound
{
    public GameObject source;
    public Vector3 position;
    public float range;
    public float endTime;

    public AISound(GameObject source, float range, float duration)
    {
        this.source = source;
        this.position = source.transform.position;
        this.range = range;
        this.endTime = Time.time + duration;
    }
}
