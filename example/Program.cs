using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does Unity's part: registers the build list, starts its first scene (the logo) and runs the frame loop.
/// Each line of standard input is one step: the keys held (KeyCode names, e.g. "W LeftShift", the gamepad's
/// buttons JoystickButton0-9), optional "mouse=dx,dy", the gamepad's "lstick=x,y", "rstick=x,y", "dpad=x,y"
/// and "triggers=l,r", and the number of frames to hold them (default 1); "pad" connects a gamepad for the
/// rest of the run; "quit" stops. Without input the game runs for the frames given as the first argument
/// (default 600). The log goes to the console.
/// </summary>
public static class Program
{
	/// <summary>The gamepad's joystick axes that each pair of values drives.</summary>
	static readonly Dictionary<string, int[]> padAxes = new Dictionary<string, int[]>
	{
		{ "lstick", new[] { 1, 2 } }, { "rstick", new[] { 4, 5 } }, { "dpad", new[] { 6, 7 } }, { "triggers", new[] { 9, 10 } }
	};

	public static int Main(string[] args)
	{
		Application.persistentDataPath = args.Length > 1 ? args[1] : System.IO.Path.Combine(Environment.CurrentDirectory, "savedata");
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		GameScenes.Register();
		Host.Start(0);
		if (!Console.IsInputRedirected)
		{
			Host.Run(args.Length > 0 ? int.Parse(args[0]) : 600);
			return 0;
		}
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string[] words = line.Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries);
			int frames = words.Length > 0 && int.TryParse(words.Last(), out int n) ? n : 1;
			Input.ReleaseAll();
			foreach (string word in words)
			{
				if (word.StartsWith("mouse="))
				{
					float[] d = word.Substring(6).Split(',').Select(float.Parse).ToArray();
					Input.SetAxis("k_Mouse_X", d[0]);
					Input.SetAxis("k_Mouse_Y", d.Length > 1 ? d[1] : 0f);
				}
				else if (word.Contains('=') && padAxes.TryGetValue(word.Split('=')[0], out int[] axes))
				{
					float[] v = word.Split('=')[1].Split(',').Select(float.Parse).ToArray();
					for (int i = 0; i < v.Length; i++) Input.SetJoystickAxis(axes[i], v[i]);
				}
				else if (word == "pad") Input.SetJoystickNames("Gamepad");
				else if (!int.TryParse(word, out _) && Enum.TryParse(word, true, out KeyCode key)) Input.SetKey(key, true);
			}
			Host.Run(frames);
			Player player = UnityEngine.Object.FindObjectOfType<Player>();
			Console.WriteLine("[frame " + Time.frameCount + "] scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
				+ (player != null ? ", player at " + player.transform.position : "") + (GameManager.Instance.GamePaused ? ", paused" : "")
				+ (Camera.main != null ? ", camera at " + Camera.main.transform.position : "") + ", volume " + AudioListener.volume.ToString("0.00"));
		}
		return 0;
	}
}
