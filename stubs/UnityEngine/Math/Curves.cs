// Stand-in for UnityEngine (Unity is not rebuilt here): AnimationCurve and Gradient, keyed values over time.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Evaluate finds its segment by a linear scan from the first key, so keys must already be
    /// sorted by time.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
    }

    /// <summary>Float curve: Hermite spline through its keys (sorted by time), held flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// Unlike Unity, whose keys property hands back a copy, this is the live array, so editing
        /// an element changes the curve at once.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            int n = keys.Length;
            if (n == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[n - 1].time) return keys[n - 1].value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time, t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
    }

    /// <summary>Colour ramp over 0..1: colour and alpha keys (sorted by time) blended linearly; white by default.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white, time = 0f }, new GradientColorKey { color = Color.white, time = 1f } };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1f, time = 0f }, new GradientAlphaKey { alpha = 1f, time = 1f } };

        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys, time, k => k.time, k => k.color, Color.Lerp);
            c.a = Blend(alphaKeys, time, k => k.time, k => k.alpha, Mathf.Lerp);
            return c;
        }

        static V Blend<K, V>(K[] keys, float time, Func<K, float> at, Func<K, V> val, Func<V, V, float, V> lerp)
        {
            int i = 0;
            while (i < keys.Length && at(keys[i]) < time) i++;
            if (i == 0) return val(keys[0]);
            if (i == keys.Length) return val(keys[i - 1]);
            return lerp(val(keys[i - 1]), val(keys[i]), (time - at(keys[i - 1])) / (at(keys[i]) - at(keys[i - 1])));
        }
    }
}
