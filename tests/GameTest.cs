using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as a new launch would: no objects, a new save folder, the build list of
/// the example, and the game's static singletons emptied.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Directory.CreateTempSubdirectory("game-test").FullName;

	protected GameTest()
	{
		Host.Reset();
		Application.persistentDataPath = dataPath;
		foreach (var (type, field) in new[] { (typeof(SaveManager), "_saveFileInMemory"), (typeof(GameSettings), "_instance"),
			(typeof(GraphicSettings), "_instance"), (typeof(GameManager), "instance"), (typeof(AudioManager), "instance"), (typeof(PickUp), "_collectibles") })
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(AIHearingSystem).GetField("sounds", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Collections.Generic.List<AISound>());
		DialogueSystem.TapeGraveyard.Clear();
		// The clock restarts with each test: button states and the interact cooldown of the last one would hold.
		foreach (PlayerInput.ButtonData data in PlayerInput.playerButtonData)
			foreach (FieldInfo f in typeof(PlayerInput.ButtonData).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				f.SetValue(data, Activator.CreateInstance(f.FieldType));
		PlayerInput.lastInputDevice = PlayerInput.Devices.KEYBOARD_MOUSE;
		typeof(EventPlay).GetField("lastInteractTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
		Menu.MenuType = Menu.MenuTypes.Main;
		MainMenuPanel.IsStarting = false;
		SceneHandler.CurrentProgress = 0;
		GameScenes.Register();
	}

	public void Dispose()
	{
		Host.Reset();
		Directory.Delete(dataPath, true);
	}

	protected static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	/// <summary>Loads a game scene as Continue leaves it: the menu in pause mode, the player at the checkpoint slot.</summary>
	protected static void StartLevel(int group, int slot = 0)
	{
		Menu.MenuType = Menu.MenuTypes.Pause;
		SceneHandler.CurrentProgress = group * 10 + slot;
		Host.Start(group + 2);
		Host.Step();
	}

	protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>Runs frames until the condition holds; fails after the given number of frames.</summary>
	protected static void RunUntil(Func<bool> condition, int maxFrames = 2000)
	{
		for (int i = 0; i < maxFrames && !condition(); i++) Host.Step();
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	/// <summary>Holds keys for some frames, then releases them for one.</summary>
	protected static void Press(int frames, params KeyCode[] keys)
	{
		foreach (KeyCode k in keys) Input.SetKey(k, true);
		Host.Run(frames);
		Input.ReleaseAll();
		Host.Step();
	}
}
