/*
 * Runs whole-session flows, from the boot scene through loading, splash, levels, pause and death,
 * with save and settings files written to dataPath beforehand. Save writes Savefile.json by hand
 * from two integers; SavedFile parses the file back into SaveManager.SaveFile, so assertions see
 * what is on disk at that moment. Tests then check scene names, singletons, achievements and
 * stats, and global state such as Time.timeScale and AudioListener.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Start and session: logo, boot, loading, splash, main menu, checkpoints, level end, pause and death (shared/JOBS.md 1-6).</summary>
public class SessionTests : GameTest
{
	/// <summary>
	/// The JSON is built by string concatenation, so only these two fields are set.
	/// </summary>
	void Save(int current, int progression) { File.WriteAllText(Path.Combine(dataPath, "Savefile.json"), "{\"Progression\":" + progression + ",\"Current\":" + current + "}"); }
	/// <summary>
	/// Reads the file again on every call, so two calls in a row can see different saves.
	/// </summary>
	SaveManager.SaveFile SavedFile() { return JsonUtility.FromJson<SaveManager.SaveFile>(File.ReadAllText(Path.Combine(dataPath, "Savefile.json"))); }
	void Settings(string json) { File.WriteAllText(Path.Combine(dataPath, "GameSettings.json"), json); }

	[Fact]
	public void TheLogoLeadsThroughBrightnessSceneAndTheLoadingBarToTheSavedSplashWithTheSavedSettings()
	{
		Save(21, 21);
		Settings("{\"masterVolume\":0.5,\"gameBrightness\":0.4}");
		Host.Start(0);
		// 6.5 seconds in, the logo scene is still showing with its movie playing; one second more
		// reaches BrightnessScene.
		Host.RunSeconds(6.5f);
		Assert.Equal("Logo", ActiveScene);
		Assert.True(((MovieTexture)Object.FindObjectOfType<AntagonistLogoLogic>().GetComponent<Renderer>().material.mainTexture).isPlaying);
		Host.RunSeconds(1f);
		Assert.Equal("BrightnessScene", ActiveScene);
		RunUntil(() => ActiveScene == "Loading");
		Image bar = Object.FindObjectOfType<LoadingScreen>().progressbar;
		// The bar passes half while the scene is still Loading, so progress is visible before the
		// switch.
		RunUntil(() => bar.fillAmount > 0.5f);
		Assert.Equal("Loading", ActiveScene);
		// The saved state decides which splash the loading ends on, here Splash2.
		RunUntil(() => ActiveScene == "Splash2");
		Assert.True(Object.FindObjectOfType<MainMenuPanel>().gameObject.activeInHierarchy);
		// The saved volume of 0.5 reaches the listener as 0.25, and the brightness of 0.4 reaches
		// the overlay's red channel.
		Assert.Equal(0.25f, AudioListener.volume, 4);
		Assert.Equal(0.4f, Find<Renderer>("BrightnessOverlay").material.GetColor("_Color").r, 4);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ESplashFadesTheLogoStartsVoiceAndTapeAndFliesTheCameraBackToThePlayer()
	{
		Host.Start(12);
		Transform camera = Camera.main.transform;
		// Captured before the first Step; on that Step the camera jumps to StartPosition, and the
		// flight later ends back within 0.1 of this point.
		Vector3 home = camera.position;
		Host.Step();
		Assert.Equal(GameObject.Find("StartPosition").transform.position, camera.position);
		Material logo = Find<Renderer>("Logo").material;
		Press(1, KeyCode.E);
		Host.RunSeconds(0.5f);
		// Half a second after E the logo is mid-fade; a second later it is fully transparent and
		// both audio sources are playing.
		Assert.InRange(logo.GetColor("_Color").a, 0.1f, 0.9f);
		Host.RunSeconds(1f);
		Assert.Equal(0f, logo.GetColor("_Color").a);
		Assert.True(Find<AudioSource>("Voice").isPlaying && Find<AudioSource>("Tape").isPlaying);
		Host.RunSeconds(15.4f);
		Assert.True(Vector3.Distance(home, camera.position) < 0.1f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ContinueLoadsTheSavedCheckpointAndSpawnsThePlayerThere()
	{
		Save(1, 2);
		Host.Start(12);
		Host.Step();
		// Continue holds the selection as soon as the menu shows.
		Assert.Equal("Continue", EventSystem.current.currentSelectedGameObject.name);
		Press(1, KeyCode.Return);
		RunUntil(() => ActiveScene == "Level0" && Object.FindObjectOfType<SceneHandler>() != null);
		Host.Step();
		Checkpoint spawn = Object.FindObjectsOfType<Checkpoint>().Single(c => c.ID == 1);
		Assert.Equal(spawn.transform.position, Object.FindObjectOfType<Player>().transform.position);
		// Continuing must not change the save: Current stays 1 and Progression 2.
		Assert.Equal(1, SavedFile().Current);
		Assert.Equal(2, SavedFile().Progression);
		// Once in the level, the menu type is Pause, so Escape opens the pause menu.
		Assert.Equal(Menu.MenuTypes.Pause, Menu.MenuType);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WalkingIntoACheckpointSavesItAndWIsForward()
	{
		StartLevel(0);
		Host.Step();
		Player player = Object.FindObjectOfType<Player>();
		Vector3 start = player.transform.position;
		Press(30, KeyCode.W);
		Assert.True(Vector3.Distance(start, player.transform.position) > 0.3f);
		// Teleporting onto checkpoint 2 saves within three frames, moving both Current and
		// Progression to 2.
		player.transform.position = Object.FindObjectsOfType<Checkpoint>().Single(c => c.ID == 2).transform.position;
		Host.Run(3);
		Assert.Equal(2, SavedFile().Current);
		Assert.Equal(2, SavedFile().Progression);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WalkingToTheLevelEndUnlocksItsAchievementAndLoadsTheNextLevelKeepingTheSavedVolume()
	{
		Settings("{\"masterVolume\":0.8}");
		StartLevel(0, 2);
		Host.RunSeconds(1f);
		Object.FindObjectOfType<Player>().transform.position = GameObject.Find("LevelEnd").transform.position;
		RunUntil(() => ActiveScene == "Level1" && SceneHandler.Instance != null);
		// The achievement and the chapter_complete stat are recorded by the time Level1 has a
		// SceneHandler.
		Assert.Contains(AchievementsAndStats.Achievement.COMPLETE_STAGE0, AchievementsAndStats.Unlocked);
		Assert.Equal(1, AchievementsAndStats.Stats[AchievementsAndStats.Stat.chapter_complete]);
		Host.RunSeconds(1f);
		Assert.Equal(10, SavedFile().Current);
		// The volume read from GameSettings.json before the level change is still in effect after
		// it.
		Assert.Equal(0.8f, GameSettings.Instance.MasterVolume);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheDebugRestartReloadsTheFirstCheckpointOfTheCurrentGroup()
	{
		StartLevel(1, 2);
		Host.Step();
		SceneHandler first = SceneHandler.Instance;
		// Debug mode is switched on through reflection; without it the key sequence below would
		// have no effect.
		typeof(SceneHandler).GetField("allowDebugMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(first, true);
		// Each key is pressed for one frame, in this order, before Shift with 9.
		foreach (KeyCode key in new[] { KeyCode.S, KeyCode.U, KeyCode.P, KeyCode.E, KeyCode.R, KeyCode.M, KeyCode.O, KeyCode.M }) Press(1, key);
		Press(1, KeyCode.LeftShift, KeyCode.Alpha9);
		// A new SceneHandler instance in the same scene is what shows the level was reloaded.
		RunUntil(() => SceneHandler.Instance != null && SceneHandler.Instance != first);
		Assert.Equal("Level1", ActiveScene);
		Assert.Equal(10, SavedFile().Current);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASceneWithAPlayerButNoCheckpointsStartsWhereThePlayerStands()
	{
		// Replaces the Level0 builder with one that disables every checkpoint, so the level has no
		// spawn point.
		Host.RegisterScene(2, "Level0", () => { GameScenes.Level(0); foreach (Checkpoint c in Object.FindObjectsOfType<Checkpoint>()) c.gameObject.SetActive(false); });
		StartLevel(0);
		Host.RunSeconds(1f);
		// Without checkpoints the player stays where the scene placed it, the origin.
		Assert.Equal(Vector3.zero, Object.FindObjectOfType<Player>().transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void EscapePausesAndUnpausesToTheStateBeforeRaisingEachChangeAndSavesBothSettingsFiles()
	{
		// The install's data folder is packed (a file here): the save and both settings files go to the writable folder.
		File.WriteAllText(Application.dataPath = Path.Combine(dataPath, "packed"), "");
		StartLevel(0);
		Host.Step();
		Assert.Equal(0, SavedFile().Current);
		// Deleting both settings files makes their later existence prove that pausing and resuming
		// wrote them.
		File.Delete(Path.Combine(dataPath, "GameSettings.json"));
		File.Delete(Path.Combine(dataPath, "GraphicSettings.json"));
		// The game is in a cutscene before the pause, so resuming must return to Cutscene, not to
		// normal play.
		GameManager.Instance.GameState = GameManager.State.Cutscene;
		var entered = new System.Collections.Generic.List<GameManager.State>();
		// A method group as a delegate, removed again before the assertions so later tests are not
		// recorded.
		GameManager.GameStateChange record = entered.Add;
		GameManager.OnGameStateChange += record;
		Press(1, KeyCode.Escape);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Object.FindObjectOfType<PausePanel>().gameObject.activeInHierarchy);
		Assert.True(AudioListener.pause);
		Press(1, KeyCode.Escape);
		GameManager.OnGameStateChange -= record;
		// Exactly two changes: into Paused, then back to the cutscene state.
		Assert.Equal(new[] { GameManager.State.Paused, GameManager.State.Cutscene }, entered);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(File.Exists(Path.Combine(dataPath, "GameSettings.json")));
		Assert.True(File.Exists(Path.Combine(dataPath, "GraphicSettings.json")));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ADeathIsCountedOnceAndReloadsTheCheckpoint()
	{
		StartLevel(0);
		Host.Step();
		SceneHandler first = SceneHandler.Instance;
		Player player = Object.FindObjectOfType<Player>();
		player.SendMessage("Die", 5f);
		// The second Die must not count: the save records one death and the player_death stat is
		// 1.
		player.SendMessage("Die", 5f);
		Assert.True(player.IsDead);
		Assert.Equal(1, SavedFile().Deaths);
		RunUntil(() => SceneHandler.Instance != null && SceneHandler.Instance != first);
		Assert.Equal("Level0", ActiveScene);
		Assert.Equal(1, AchievementsAndStats.Stats[AchievementsAndStats.Stat.player_death]);
		Assert.Empty(Host.Exceptions);
	}
}
