/*
 * Drives the menu scenes through the test host: each test opens a menu, invokes buttons or feeds
 * simulated keys and gamepad axes, steps frames, then asserts on the selected UI object, on which
 * panels are active, on engine settings and on the files written to dataPath. The helpers share
 * global state: EventSystem.current holds the selection, QualitySettings holds the level, and the
 * private static singletons of GameSettings and GraphicSettings are cleared by Restart so that the
 * next Instance access reads the settings files again. Settings are checked on disk only after the
 * panel has closed and a frame has run, so Restart always comes after that Escape and Step. Most
 * tests end by requiring Host.Exceptions to be empty, so an exception in any frame fails them.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>Menus and settings: panels, chapter select, collection, general and graphics settings, device prompts (shared/JOBS.md 7-12).</summary>
public class MenuTests : GameTest
{
	/// <summary>
	/// Null when nothing is selected; the null-conditional lets an assertion compare against null
	/// instead of throwing.
	/// </summary>
	static string Selected { get { return EventSystem.current.currentSelectedGameObject?.name; } }

	/// <summary>The main menu of the first splash scene, as the game shows it.</summary>
	static void MainMenu()
	{
		Host.Start(12);
		Host.Step();
	}

	/// <summary>Clicks the active button of that name, and lets the panel switch happen.</summary>
	static void Click(string name)
	{
		// GameObject.Find returns only active objects, so the button must sit in a panel that is
		// open; invoking onClick directly skips navigation and the selection.
		GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
		Host.Run(2);
	}

	/// <summary>A new launch: the engine on its default quality level, the settings read from their files again.</summary>
	static void Restart()
	{
		// The last entry of QualitySettings.names stands for a fresh launch's level, so a later
		// check that the level is 0 can pass only if the saved quality is applied again.
		QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
		// GetField must find the private field by this exact name, or it returns null and SetValue
		// throws; with the field null, the next Instance builds a new object from
		// GameSettings.json.
		typeof(GameSettings).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(GraphicSettings).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	/// <summary>
	/// False both for a missing object and for one that exists but is inactive.
	/// </summary>
	static bool Active(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void PanelsOpenAndCloseMovingTheSelection()
	{
		MainMenu();
		Click("Settings");
		Assert.False(Active("MainMenuPanel"));
		Assert.Equal("General", Selected);
		// Escape backs out one level; the extra Step gives the main menu its frame to reappear and
		// hand the selection back to Continue.
		Press(1, KeyCode.Escape);
		Host.Step();
		Assert.True(Active("MainMenuPanel"));
		Assert.False(Active("SettingsPanel"));
		Assert.Equal("Continue", Selected);

		// The handler menus keep a selection only for a gamepad, which drives them; closing one reopens its parent,
		// selected. The display menu opened twice holds one set of resolution buttons, width x height.
		Input.SetJoystickNames("Gamepad");
		Click("Settings");
		Click("Graphics");
		Click("Display");
		Click("Back");
		Click("Display");
		Assert.False(Active("GraphicsPanel"));
		// Exactly two labels after opening Display twice shows that a reopen replaces the buttons
		// instead of adding another set.
		Assert.Equal(new[] { "1280 x 720", "1920 x 1080" }, Object.FindObjectsOfType<ResolutionButtonInfo>().Select(b => b.textField.text));
		Assert.Equal("Back", Selected);
		// One d-pad move and one stick move from Back land on Medium, so both axes navigate the
		// menu.
		Pad(7, -1f);
		Pad(2, -1f);
		Assert.Equal("Medium", Selected);
		// Submitting Medium sets quality level 1 right away, before any panel closes.
		Press(1, KeyCode.JoystickButton0);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		// Two more d-pad moves reach the item that closes the display menu; its parent graphics
		// panel then selects Resolution.
		Pad(7, 1f);
		Pad(7, 1f);
		Press(1, KeyCode.JoystickButton0);
		Assert.False(Active("DisplayMenu"));
		Assert.Equal("Resolution", Selected);
		// JoystickButton1 backs out of the graphics panel to the settings panel.
		Press(1, KeyCode.JoystickButton1);
		Host.Step();
		Assert.True(Active("SettingsPanel"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BackingOutOfARootMenuClosesIt()
	{
		MainMenu();
		Click("Settings");
		Click("Graphics");
		Click("Display");
		Click("Back");
		// The settings root handler is closed while the display submenu is open; both the submenu
		// and the graphics panel must end up inactive.
		SettingsMenuHandler root = Object.FindObjectOfType<SettingsMenuHandler>();
		root.CloseThisMenu(true);
		Assert.False(Active("DisplayMenu"));
		Assert.False(Active("GraphicsPanel"));
		// Opening and closing the root a second time must again leave the graphics panel inactive.
		root.OpenThisMenu();
		root.CloseThisMenu(true);
		Assert.False(Active("GraphicsPanel"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ExitFromAPauseMenuHandlerUnpausesBeforeTheSplash()
	{
		StartLevel(0);
		Press(1, KeyCode.Escape);
		Assert.True(GameManager.Instance.GamePaused);
		// A new PauseMenuHandler with no scene wiring is enough: ExitButton clears GamePaused at
		// once, and by the time Splash0 is active the time scale is back at 1.
		new GameObject("PauseMenu").AddComponent<PauseMenuHandler>().ExitButton();
		Assert.False(GameManager.Instance.GamePaused);
		RunUntil(() => ActiveScene == "Splash0");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ATimedPressHoldsTheButtonUntilItsFrame()
	{
		Host.Step();
		// The button is read once before SetPress, so the timed press is tested against an input
		// that has already been polled.
		PlayerInput.GetButton(PlayerInput.Buttons.MENU_SELECT);
		// Traced: one Step later the button reads true, and two frames after that it reads false,
		// so the hold ends within three frames of the call.
		PlayerInput.playerButtonData[(int)PlayerInput.Buttons.MENU_SELECT].SetPress(3);
		Host.Step();
		Assert.True(PlayerInput.GetButton(PlayerInput.Buttons.MENU_SELECT));
		Host.Run(2);
		Assert.False(PlayerInput.GetButton(PlayerInput.Buttons.MENU_SELECT));
	}

	/// <summary>Holds a gamepad axis (2 the left stick's Y, 7 the d-pad's Y) for a frame, then releases it.</summary>
	static void Pad(int axis, float value)
	{
		// The axis is held for exactly one frame; releasing it and stepping again returns it to
		// rest, so two calls in a row count as two separate moves.
		Input.SetJoystickAxis(axis, value);
		Host.Step();
		Input.ReleaseAll();
		Host.Step();
	}

	[Fact]
	public void ChapterSelectShowsUnlockedCheckpointsPagesBothWaysAndLoadsOne()
	{
		// Progression 11 with Current 0 decides which checkpoint buttons show real names and which
		// show "???".
		File.WriteAllText(Path.Combine(dataPath, "Savefile.json"), "{\"Progression\":11,\"Current\":0}");
		MainMenu();
		Click("Chapters");
		ChapterPanel panel = Object.FindObjectOfType<ChapterPanel>();
		// Local function so each call reads the buttons as they are at that moment.
		string[] Names() { return Object.FindObjectsOfType<CheckpointButton>().Select(b => b.Name.text).ToArray(); }
		Assert.Equal(new[] { "The Cabin", "Espen?" }, Names());
		// A pages back from the first chapter and wraps to chapter 5, whose checkpoints are all
		// locked.
		Press(1, KeyCode.A);
		Assert.Equal("Chapter: 5", panel.textfield.text);
		Assert.All(Names(), n => Assert.Equal("???", n));
		// Return on a locked checkpoint loads nothing; Next then wraps forward from 5 to chapter
		// 0.
		Press(1, KeyCode.Return);
		Click("Next");
		Assert.Equal("Chapter: 0", panel.textfield.text);

		// A locked checkpoint loaded nothing, so back leaves the panel for the main menu, not the pause menu.
		// After a subtitle language change the panel is reopened in that language and paging still selects.
		Press(1, KeyCode.Escape);
		Assert.False(GameManager.Instance.GamePaused);
		// The language is changed while the panel is closed; reopening it must rebuild the labels
		// in Norwegian.
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		Click("Chapters");
		// D pages to chapter 1, and the first checkpoint of the new page is selected.
		Press(1, KeyCode.D);
		Assert.Equal("Kapittel: 1", panel.textfield.text);
		Assert.Equal(new[] { "Våt landing", "Myrkstad", "???" }, Names());
		Assert.Equal("Våt landing", EventSystem.current.currentSelectedGameObject.GetComponent<CheckpointButton>().Name.text);

		// Two Down moves reach the third, locked button; five frames after Return the scene is
		// still Splash0.
		Press(1, KeyCode.DownArrow);
		Press(1, KeyCode.DownArrow);
		Press(1, KeyCode.Return);
		Host.Run(5);
		Assert.Equal("Splash0", ActiveScene);
		// Up selects the unlocked second checkpoint, which loads Level1 with progress 11.
		Press(1, KeyCode.UpArrow);
		Press(1, KeyCode.Return);
		RunUntil(() => ActiveScene == "Level1");
		Assert.Equal(11, SceneHandler.CurrentProgress);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CollectionShowsTheTextOfUnlockedItemsOnly()
	{
		// Item 1 is unlocked on disk before the menu reads the save.
		SaveManager.ReadSaveFile().UnlockItem(1);
		MainMenu();
		Click("Collection");
		CollectionPanel panel = Object.FindObjectOfType<CollectionPanel>();
		Assert.Equal("Journal", Selected);
		// The item list stays hidden until Down and Return open it from the Journal entry.
		Assert.False(Active("Item0"));
		Press(1, KeyCode.DownArrow);
		Press(1, KeyCode.Return);
		Assert.True(Active("Item0"));
		// Item0 is locked, so selecting it leaves the header empty instead of showing its text.
		Press(1, KeyCode.DownArrow);
		Assert.Equal("", panel.ContentHeader.text);
		Press(1, KeyCode.DownArrow);
		Assert.Equal("Item1", Selected);
		Assert.Equal("[ENG] Collectible 1 name", panel.ContentHeader.text);
		Assert.Equal("[ENG] Collectible 1 text", panel.Contentfield.text);
		// Moving past the last unlocked item empties the content field again.
		Press(1, KeyCode.DownArrow);
		Assert.Equal("", panel.Contentfield.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void GeneralSettingsDriveTheGameAndAreSavedWhenThePanelCloses()
	{
		MainMenu();
		Click("Settings");
		Click("General");
		GeneralPanel panel = Object.FindObjectOfType<GeneralPanel>();
		CameraControl camera = Object.FindObjectOfType<CameraControl>();
		// Slider value 50 is stored as a master volume of 0.5, yet the listener plays at 0.25, so
		// the listener volume is derived from the stored value, not copied from it.
		panel.Volume.value = 50f;
		Assert.Equal(0.25f, AudioListener.volume, 4);
		Press(1, KeyCode.DownArrow);
		Press(1, KeyCode.RightArrow);
		// The sensitivity slider's 0 to 100 range maps onto 0.1 to 2 on the camera, and the change
		// applies while the panel is still open.
		Assert.Equal(TUtilities.MapValue(panel.CameraSense.value, 0f, 100f, 0.1f, 2f), camera.inputSensitivity, 4);
		panel.Brightness.value = 40f;
		Assert.Equal(0.4f, Object.FindObjectOfType<BrightnessAdjustment>().CurrentBrightness, 4);
		panel.InvertVertAxis.isOn = true;
		Assert.True(camera.invertYMovement);
		panel.subNor.isOn = true;
		// The subtitle toggles behave as one group: turning Norwegian on turns English off.
		Assert.False(panel.subEng.isOn);
		Press(1, KeyCode.Escape);
		Host.Step();
		// The file is written only once the panel closes, which is why Escape and a Step come
		// first.
		Assert.Contains("\"masterVolume\":0.5", File.ReadAllText(Path.Combine(dataPath, "GameSettings.json")));

		// Each value is read back from disk after Restart, so each one proves it was saved.
		Restart();
		Assert.Equal(0.5f, GameSettings.Instance.MasterVolume);
		Assert.Equal(0.4f, GameSettings.Instance.GameBrightness, 4);
		Assert.True(GameSettings.Instance.InvertCameraY);
		Assert.Equal(GameSettings.subtitleType.NOR, GameSettings.Instance.SubtitleLanguage);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MenuLabelsFollowTheSubtitleLanguage()
	{
		MainMenu();
		Click("Settings");
		Click("General");
		GeneralPanel panel = Object.FindObjectOfType<GeneralPanel>();
		panel.subNor.isOn = true;
		// The slider's own label switches language as soon as the toggle changes.
		Assert.Equal("volum", panel.Volume.GetComponentInChildren<Text>().text);
		// Two Escapes leave General and then Settings; the main menu labels must already be in
		// Norwegian.
		Press(1, KeyCode.Escape);
		Press(1, KeyCode.Escape);
		Host.Step();
		Assert.Equal(new[] { "fortsett", "avslutt", "kapitler", "samling", "instillinger" },
			new[] { "Continue", "Quit", "Chapters", "Collection", "Settings" }.Select(n => GameObject.Find(n).GetComponentInChildren<Text>().text));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void GraphicsSettingsDriveQualityScreenAndPostProcessingAndAreSaved()
	{
		MainMenu();
		Click("Settings");
		Click("Graphics");
		GraphicsPanel panel = Object.FindObjectOfType<GraphicsPanel>();
		// Resolution index 0 is applied by the time the panel has closed, which the 1280 width
		// checks.
		panel.Resolution.value = 0f;
		panel.ShadowDistance.value = 50f;
		Assert.Equal(50f, QualitySettings.shadowDistance);
		panel.ShadowResLow.isOn = true;
		Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
		panel.SSAO.isOn = false;
		Assert.False(Object.FindObjectOfType<PostProcessingBehaviour>().profile.ambientOcclusion.enabled);
		panel.Windowed.isOn = true;
		Assert.False(Screen.fullScreen);
		Click("Display");
		// Low sets quality level 0 immediately; after Restart it must still be 0, even though
		// Restart put the engine on its last level.
		Click("Low");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Click("Back");
		Press(1, KeyCode.Escape);
		Host.Step();
		Assert.Equal(1280, Screen.width);

		Restart();
		Assert.Equal(0, GraphicSettings.Instance.ResolutionIndex);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal(50f, GraphicSettings.Instance.ShadowDistance);
		Assert.False(GraphicSettings.Instance.UseSSAO);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DevicePromptsFollowTheLastDevice()
	{
		MainMenu();
		Click("Settings");
		Image image = Object.FindObjectOfType<ImageDeviceDependant>().GetComponent<Image>();
		Text text = Object.FindObjectOfType<TextDeviceDependant>().Text;
		// Moving a gamepad stick switches both prompts to gamepad art and text within two frames.
		Input.SetAxis("x_LStick_Y", 1f);
		Host.Run(2);
		Assert.Equal("Pad_B", image.sprite.name);
		Assert.Equal("B", text.text);
		Input.ReleaseAll();
		// Any keyboard key switches them back; X is not a menu key.
		Press(1, KeyCode.X);
		Assert.Equal("Key_Escape", image.sprite.name);
		Assert.Equal("Esc", text.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SettingsFilesThatDoNotParseFallBackToDefaults()
	{
		// Unparsable JSON in both files must give the defaults, 1 for camera sensitivity and 100
		// for shadow distance, instead of throwing.
		File.WriteAllText(Path.Combine(dataPath, "GameSettings.json"), "{ not json");
		File.WriteAllText(Path.Combine(dataPath, "GraphicSettings.json"), "{ not json");
		Assert.Equal(1f, GameSettings.Instance.CameraSensitivity);
		Assert.Equal(100f, GraphicSettings.Instance.ShadowDistance);
	}

	[Fact]
	public void TheDefaultResolutionIsTheLargestThatFits()
	{
		Resolution[] modes = Screen.resolutions;
		// 1920 by 1080 is picked over 1280 by 720 even though the smaller mode has the higher
		// refresh rate; finally restores the static list for the tests that follow.
		Screen.resolutions = new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 144 } };
		try { Assert.Equal(1920, GraphicSettings.Instance.CurrentResolution.width); }
		finally { Screen.resolutions = modes; }
	}

	[Theory]
	[InlineData(99, 1)]
	[InlineData(-3, 0)]
	public void AResolutionIndexOutOfRangeIsClamped(int index, int expected)
	{
		// 99 clamps to 1 and -3 to 0, the two ends of the two resolutions the display menu lists.
		GraphicSettings.Instance.ResolutionIndex = index;
		Assert.Equal(expected, GraphicSettings.Instance.ResolutionIndex);
	}
}
