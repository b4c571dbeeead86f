using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects sounds made for AI listeners; each is dropped once its duration has passed.
/// </summary>
public static class AIHearingSystem
{
    private static List<AISound> sounds = new List<AISound>();

    public static void RegisterSound(AISound sound)
    {
        sounds.Add(sound);
    }

    /// <summary>
    /// A sound is heard when the listener is within the sound's range plus its own hearing range.
    /// </summary>
    public static List<AISound> GetHeardSounds(Vector3 position, float hearingRange)
    {
        sounds.RemoveAll(s => Time.time > s.endTime);
        return sounds.FindAll(s => Vector3.Distance(position, s.position) <= s.range + hearingRange);
    }
}
