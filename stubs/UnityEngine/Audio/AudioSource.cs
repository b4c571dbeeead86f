// Stand-in for UnityEngine (Unity is not rebuilt here): AudioSource and AudioListener; no sound is output, only play state and position are kept.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float vol = 1;
        // Kept within 0..1, as the engine does with any value set.
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch = 1, panStereo, spatialBlend, reverbZoneMix = 1, dopplerLevel = 1, spread, minDistance = 1, maxDistance = 500;
        public int priority = 128;
        public bool loop, mute, playOnAwake = true, ignoreListenerPause, bypassEffects, bypassListenerEffects, bypassReverbZones;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        bool playing;
        float pos, last;

        // Brings the play position up to now; a clip that runs out stops unless it loops.
        void Advance()
        {
            float now = ignoreListenerPause ? Time.unscaledTime : AudioListener.clock;
            if (playing && clip != null)
            {
                pos += (now - last) * Mathf.Abs(pitch);
                if (pos >= clip.length)
                {
                    if (loop && clip.length > 0) pos %= clip.length;
                    else { playing = false; pos = 0; }
                }
            }
            last = now;
        }

        public bool isPlaying { get { Advance(); return playing; } }
        public float time { get { Advance(); return pos; } set { Advance(); pos = value; } }

        // Restarts a playing source; a stopped one starts from the position set through time.
        public void Play() { Advance(); if (playing) pos = 0; playing = clip != null; }
        public void Stop() { playing = false; pos = 0; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
        static bool paused;
        static float pausedAt, pausedTotal;

        public static bool pause
        {
            get { return paused; }
            set
            {
                if (value == paused) return;
                if (value) pausedAt = Time.unscaledTime; else pausedTotal += Time.unscaledTime - pausedAt;
                paused = value;
            }
        }

        // For Host.Reset, alongside Time.Reset.
        internal static void Reset() { volume = 1; paused = false; pausedAt = pausedTotal = 0; }

        // Unscaled seconds during which the listener was not paused: the clock game sound plays on.
        internal static float clock { get { return (paused ? pausedAt : Time.unscaledTime) - pausedTotal; } }
    }
}
