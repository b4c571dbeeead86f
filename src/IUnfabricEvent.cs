using UnityEngine;

/// <summary>
/// What UnfabricManager needs from an event to play it on a pooled source: the template source,
/// its name, volume, clip and play settings.
/// </summary>
public interface IUnfabricEvent
{
    AudioSource AudioSource { get; }
    void Initialize();
    string EventName();
    float GetMaxVolume();
    AudioClip GetAudioClip();
    UnfabricPlaySettings GetPlaySettings();
}
