using UnityEngine;

/// <summary>
/// Support class to play audio sources from the Resource folder.
/// </summary>
public class UnfabricResourceEvent : IUnfabricEvent
{
    /// <summary>
    /// The template source; its volume is used as the maximum volume, and its other settings are
    /// copied to the pooled player.
    /// </summary>
    public AudioSource source;
    public AudioClip clip;

    public AudioSource AudioSource { get { return source; } }

    public void Initialize()
    {

    }

    /// <summary>
    /// The clip name acts as the event name, so IsEventActive and StopEvent find resource plays by
    /// their clip name.
    /// </summary>
    public string EventName()
    {
        return clip.name;
    }

    public float GetMaxVolume()
    {
        return source.volume;
    }

    public AudioClip GetAudioClip()
    {
        return clip;
    }

    public UnfabricPlaySettings GetPlaySettings()
    {
        // Defaults: no fades and no variation, since resource plays carry no settings of their
        // own.
        return new UnfabricPlaySettings();
    }
}
