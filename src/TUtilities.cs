using UnityEngine;

/// <summary>
/// Small math and audio helpers shared by the scripts.
/// </summary>
public static class TUtilities
{
	/// <summary>
	/// Maps value linearly from one range onto another without clamping: 0.5 in 0..1 onto 0..10
	/// gives 5, and 2 gives 20.
	/// </summary>
	public static float MapValue(this float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
	}

	/// <summary>
	/// Wraps value into min..max, both included: with 0..3, -1 gives 3 and 4 gives 0.
	/// </summary>
	public static int Wrap(int value, int min, int max)
	{
		int range = max - min + 1;
		return min + (((value - min) % range) + range) % range;
	}

	/// <summary>
	/// Eases t in 0..1 so it starts and ends slowly.
	/// </summary>
	public static float SmoothStep(float t)
	{
		return t * t * (3f - 2f * t);
	}

	/// <summary>
	/// The point on the segment from lineStart to lineEnd nearest to point.
	/// </summary>
	public static Vector3 ClosestPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
	{
		Vector3 line = lineEnd - lineStart;
		float lengthSqr = line.sqrMagnitude;
		if (lengthSqr == 0f)
		{
			return lineStart;
		}
		float t = Mathf.Clamp01(Vector3.Dot(point - lineStart, line) / lengthSqr);
		return lineStart + line * t;
	}

	/// <summary>
	/// Sets a source up for looping background music: not positional and not started on its own.
	/// </summary>
	public static void InitializeAudioSourceForBGM(AudioSource source)
	{
		source.playOnAwake = false;
		source.loop = true;
		source.spatialBlend = 0f;
	}

	/// <summary>
	/// Where value lies between min and max as 0..1, clamped.
	/// </summary>
	public static float ValueInRangeTo01Clamped(float min, float max, float value)
	{
		return Mathf.Clamp01((value - min) / (max - min));
	}
}
