// Stand-in for UnityEngine (Unity is not rebuilt here): Time, Application and Debug.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// The clocks move only when Advance is called; unlike Unity, smoothDeltaTime is the raw
	/// deltaTime with no smoothing.
	/// </summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = timeSinceLevelLoad = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Application
	{
		/// <summary>The game's install data folder.</summary>
		public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
		/// <summary>A writable folder where the game keeps its files; the host sets it.</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
		public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// Unlike Unity, no image file is written; only a log line appears.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize = 1) { Debug.Log("No renderer: no screenshot for " + filename); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
	}
}
