/*
 * Per-event fade durations, random pitch and volume ranges, and an optional random start point.
 */
using UnityEngine;


public class UnfabricPlaySettings
{
    public float fadeInTime;
    public float fadeOutTime;
    public Vector2 randomPitchVariance = new Vector2(0.0f, 0.0f);
    public Vector2 randomVolumeVariance = new Vector2(0.0f, 0.0f);
    public bool randomizeFileStart;
}
