/*
 * Wraps one AudioSource as a sound event: Initialize prepares the source, gathers the clip pool
 * and deactivates the object, and callers then ask it for a clip, its volume and its play
 * settings. Clips come from a shuffled pool handed out in order and reshuffled after each pass, so
 * no clip repeats across the boundary between passes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class UnfabricEvent : MonoBehaviour, IUnfabricEvent
{    
    [Header("Fading")]
    public float fadeInTime;
    public float fadeOutTime;
    public bool randomizeFileStart;

    [Header("Randomization")]
    public List<AudioClip> randomClips = new List<AudioClip>();
    public Vector2 randomPitchVariance = new Vector2(0f, 0f);
    public Vector2 randomVolumeVariance = new Vector2(0f, 0f);
    /// <summary>
    /// Starts at -1 so the first GetAudioClip call returns index 0.
    /// </summary>
    private int lastRandomIndex = -1;

    // Required stuff
    private AudioSource source;
    public AudioSource AudioSource
    {
        get { return source; }
    }

    public void Initialize()
    {
        // Sanity checks
        source = GetComponent<AudioSource>();
        // A missing source is added and reported.
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            Debug.LogError("UnfabricEvent " + gameObject.name + " has no AudioSource!");
        }

        source.playOnAwake = false;
        source.Stop();

        // Null entries are dropped and the source's own clip joins the pool, so an event with only
        // a clip on its AudioSource still has something to play.
        randomClips.RemoveAll(x => x == null);
        if (!randomClips.Contains(source.clip) && source.clip != null)
        {
            randomClips.Add(source.clip);
        }

        if (source.rolloffMode == AudioRolloffMode.Linear)
        {
            source.rolloffMode = AudioRolloffMode.Logarithmic;
        }

        // The object stays inactive after setup.
        gameObject.SetActive(false);

        ShuffleRandomClips();
    }

    public string EventName()
    {
        return gameObject.name;
    }

    public float GetMaxVolume()
    {
        return source.volume;
    }

    public AudioClip GetAudioClip()
    {
        // No clips gives null; a single clip is always returned without touching the index.
        if (randomClips.Count == 0)
        {
            return null;
        }
        else if (randomClips.Count == 1)
        {
            return randomClips[0];
        }
        else
        {
            lastRandomIndex++;
            // After the last clip of a pass the index wraps to 0 and the pool is reshuffled: with
            // three clips, the fourth call starts a new order.
            if (lastRandomIndex >= randomClips.Count)
            {
                lastRandomIndex = 0;
                ShuffleRandomClips();
            }
            return randomClips[lastRandomIndex];
        }
    }

    public UnfabricPlaySettings GetPlaySettings()
    { 
        UnfabricPlaySettings settings = new UnfabricPlaySettings();
        settings.fadeInTime = fadeInTime;
        settings.fadeOutTime = fadeOutTime;
        settings.randomPitchVariance = randomPitchVariance;
        settings.randomVolumeVariance = randomVolumeVariance;
        settings.randomizeFileStart = randomizeFileStart;
        return settings;
    }        

    private void ShuffleRandomClips()
    {
        if (randomClips.Count < 2)
        {
            return;
        }

        // Shuffle
        AudioClip lastRandomClip = randomClips[randomClips.Count - 1];

        int j = randomClips.Count;
        while (j > 1)
        {
            j--;
            // Random.Range with integer bounds excludes j, so the element at j always swaps with
            // an earlier one.
            int newIndex = UnityEngine.Random.Range(0, j);
            AudioClip tempClip = randomClips[newIndex];
            randomClips[newIndex] = randomClips[j];
            randomClips[j] = tempClip;
        }

        // First clips may not be repeated, return back the last to the front
        if (randomClips[0] == lastRandomClip)
        {
            // Swapping the first and last entries keeps the previous pass's final clip from
            // playing twice in a row: after A, B, C, a shuffle to C, A, B becomes B, A, C.
            AudioClip tempClip = randomClips[randomClips.Count - 1];
            randomClips[randomClips.Count - 1] = randomClips[0];
            randomClips[0] = tempClip;
        }
    }
}
