using UnityEngine;

/// <summary>
/// A value in -1..1 that eases from its last target to a new random one, picking the next target
/// after a random duration within interval (x..y seconds).
/// </summary>
public class SmoothRandom
{
    public enum Mode
    {
        ALTERNATE_DIRECTION, // Each new target has the opposite sign of the previous one.
        TOTAL_RANDOM
    }

    private Mode mode;
    private Vector2 interval;

    private float from = 0f;
    private float to = 0f;
    private float startTime;
    private float duration;

    private int lastFrame = -1;
    private float value;

    public SmoothRandom(Mode mode, Vector2 interval)
    {
        this.mode = mode;
        this.interval = interval;
        NewTarget();
    }

    /// <summary>
    /// Cached per frame, so several reads in one frame give the same value.
    /// </summary>
    public float GetPlusMinusRandom()
    {
        if (Time.frameCount == lastFrame)
        {
            return value;
        }
        lastFrame = Time.frameCount;

        float t = (Time.time - startTime) / duration;
        if (t >= 1f)
        {
            from = to;
            NewTarget();
            t = 0f;
        }
        value = Mathf.Lerp(from, to, TUtilities.SmoothStep(t));
        return value;
    }

    private void NewTarget()
    {
        startTime = Time.time;
        duration = Random.Range(interval.x, interval.y);
        if (mode == Mode.ALTERNATE_DIRECTION)
        {
            to = to > 0f ? -Random.value : Random.value;
        }
        else
        {
            to = Random.Range(-1f, 1f);
        }
    }
}
