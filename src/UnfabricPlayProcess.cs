/*
 * One pool slot's playback state, shared by the manager's start, fade and stop steps.
 */
using UnityEngine;

public class UnfabricPlayProcess
{
    public bool active;
    public IUnfabricEvent eventType;
    public AudioSource audioSource;
    public GameObject location;
    public Coroutine coroutine;

    public float startFadeTime = 0.0f;
    public float volumeFadeFrom = 0.0f;
    public float volumeMltpFadeTo = 1.0f;
}
