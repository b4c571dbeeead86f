// Stand-in for UnityEngine (Unity is not rebuilt here): Mathf, float math helpers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// SmoothDamp's short overload reads Time.deltaTime, which stays 0 until the host advances
    /// Time, so a call before the first frame returns current unchanged.
    /// </summary>
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => MathF.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        /// <summary>1 for zero or positive, -1 for negative.</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Tan(float f) => MathF.Tan(f);
        public static float Acos(float f) => MathF.Acos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Floor(float f) => MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float MoveTowards(float current, float target, float maxDelta)
            => Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;

        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
            => SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);

        /// <summary>Critically damped spring toward target; never overshoots it.</summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime, k = omega * deltaTime;
            float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            float maxOffset = maxSpeed * smoothTime;
            float offset = Clamp(current - target, -maxOffset, maxOffset);
            float goal = current - offset;
            float spring = (currentVelocity + omega * offset) * deltaTime;
            currentVelocity = (currentVelocity - omega * spring) * decay;
            float result = goal + (offset + spring) * decay;
            if ((target > current) == (result > target)) { result = target; currentVelocity = 0f; }
            return result;
        }
    }

    /// <summary>Shared random source.</summary>
    public static class Random
    {
        /// <summary>
        /// Unlike Unity's generator, this one never returns the upper bound: value stays below 1
        /// and the float Range stays below max, and a given seed yields a different sequence from
        /// Unity's.
        /// </summary>
        static System.Random rng = new System.Random();

        /// <summary>A host reset starts the same sequence each time, so a run can be repeated.</summary>
        internal static void Reset() { rng = new System.Random(1); }

        /// <summary>Float in 0..1.</summary>
        public static float value => (float)rng.NextDouble();
        /// <summary>Integer in [min, max).</summary>
        public static int Range(int min, int max) => rng.Next(min, max);
        /// <summary>Float between min and max.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
    }
}
