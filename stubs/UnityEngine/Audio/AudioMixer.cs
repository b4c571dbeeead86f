// Stand-in for UnityEngine (Unity is not rebuilt here): AudioMixer and AudioMixerGroup; the mixer keeps its groups and exposed parameters in memory.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // What the mixer asset would hold: its groups, and values of its exposed parameters.
        public List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return groups.FindAll(g => g.name.Contains(subPath)).ToArray(); }
        public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object { }
}
