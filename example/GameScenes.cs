using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The build list and the objects each scene holds, built in code as the scene files would hold them:
/// 0 the logo (the game's first scene), 1 loading, game scene groups 0-9 at 2-11, their splash scenes at 12-21,
/// and BrightnessScene, where the logo leads, which carries on as the boot scene.
/// </summary>
public static partial class GameScenes
{
	public const int Groups = 10;

	public static void Register()
	{
		BindInput();
		RegisterPlayerAssets();
		Host.RegisterScene(0, "Logo", Logo);
		Host.RegisterScene(1, "Loading", Loading);
		for (int g = 0; g < Groups; g++)
		{
			int group = g;
			Host.RegisterScene(group + 2, "Level" + group, () => Level(group));
			Host.RegisterScene(group + 12, "Splash" + group, () => Splash(group));
		}
		Host.RegisterScene(22, "BrightnessScene", () => New("Brightness").AddComponent<StartGameInBootScene>().thisIsBootScene = true);
	}

	/// <summary>The project's input settings: the named axes that PlayerInput reads, driven by keys.</summary>
	static void BindInput()
	{
		Input.BindAxis("k_WS", KeyCode.S, KeyCode.W);
		Input.BindAxis("k_AD", KeyCode.A, KeyCode.D);
		var keys = new Dictionary<string, KeyCode>
		{
			{ "k_Escape", KeyCode.Escape }, { "k_E", KeyCode.E }, { "k_Q", KeyCode.Q }, { "k_LMB", KeyCode.Mouse0 },
			{ "k_Shift", KeyCode.LeftShift }, { "k_Ctrl", KeyCode.LeftControl }, { "k_Space", KeyCode.Space }, { "k_Enter", KeyCode.Return }
		};
		foreach (var k in keys) Input.BindAxis(k.Key, KeyCode.None, k.Value);
		// The event system's standard axes.
		Input.BindAxis("Horizontal", KeyCode.LeftArrow, KeyCode.RightArrow);
		Input.BindAxis("Vertical", KeyCode.DownArrow, KeyCode.UpArrow);
		Input.BindAxis("Submit", KeyCode.None, KeyCode.Return);
		// A gamepad: buttons 0 A, 1 B, 2 X, 7 Start, 9 right stick click; axes 1/2 left stick, 4/5 right stick,
		// 6/7 d-pad, 9/10 left and right trigger. The menus take the left stick, the d-pad and A as well.
		foreach (var (axis, button) in new[] { ("x_A", KeyCode.JoystickButton0), ("x_B", KeyCode.JoystickButton1), ("x_X", KeyCode.JoystickButton2),
			("x_Start", KeyCode.JoystickButton7), ("x_R3", KeyCode.JoystickButton9), ("Submit", KeyCode.JoystickButton0) })
			Input.BindAxis(axis, KeyCode.None, button);
		foreach (var (axis, stick) in new[] { ("x_LStick_X", 1), ("x_LStick_Y", 2), ("x_RStick_X", 4), ("x_RStick_Y", 5), ("x_Dpad_X", 6), ("x_Dpad_Y", 7),
			("x_L2", 9), ("x_R2", 10), ("Horizontal", 1), ("Vertical", 2), ("Horizontal", 6), ("Vertical", 7) })
			Input.BindAxis(axis, stick);
	}

	public static GameObject New(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>A renderer with a plain material of its own.</summary>
	public static MeshRenderer Solid(GameObject go)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Standard"));
		return r;
	}

	static void Loading()
	{
		Image bar = New("ProgressBar").AddComponent<Image>();
		New("LoadingScreen").AddComponent<LoadingScreen>().progressbar = bar;
	}

	static void Logo()
	{
		GameObject logo = New("Logo");
		logo.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture")) { mainTexture = new MovieTexture() };
		logo.AddComponent<AntagonistLogoLogic>();
	}

	/// <summary>What every scene of play holds: the managers, the event system and the menu.</summary>
	static Menu Common()
	{
		New("AudioManager").AddComponent<AudioManager>();
		New("OverlayImages").AddComponent<OverlayImages>();
		EventSystem events = New("EventSystem").AddComponent<EventSystem>();
		Menu menu = BuildMenu();
		events.firstSelectedGameObject = menu.MainMenuPanel.FirstSelectedObject;
		return menu;
	}

	public static Menu BuildMenu()
	{
		GameObject root = New("Menu");
		Menu menu = root.AddComponent<Menu>();
		menu.SwapSource = root.AddComponent<AudioSource>();
		menu.PauseAudioSources = new List<AudioSource> { menu.SwapSource };

		MainMenuPanel main = Panel<MainMenuPanel>("MainMenuPanel", root.transform, null);
		main.FirstSelectedObject = ButtonTo(main.transform, "Continue", main.ContinueButton);
		ButtonTo(main.transform, "Quit", main.QuitButton);
		menu.MainMenuPanel = main;

		PausePanel pause = Panel<PausePanel>("PausePanel", root.transform, null);
		pause.FirstSelectedObject = ButtonTo(pause.transform, "Resume", pause.ResumeButton);
		ButtonTo(pause.transform, "Exit", pause.ExitButton);
		menu.PausePanel = pause;
		MenuPanels(menu, main, pause);
		return menu;
	}

	public static T Panel<T>(string name, Transform parent, BasePanel parentPanel) where T : BasePanel
	{
		GameObject go = New(name, parent);
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		panel.Parent = parentPanel;
		return panel;
	}

	public static GameObject ButtonTo(Transform panel, string name, UnityEngine.Events.UnityAction onClick)
	{
		GameObject go = New(name, panel);
		go.AddComponent<Button>().onClick.AddListener(onClick);
		New("Text", go.transform).AddComponent<Text>().text = name;
		return go;
	}

	public static Player BuildPlayer(Vector3 position)
	{
		GameObject go = New("Player", null, position);
		go.tag = LayersAndTags.Player_Tag;
		go.layer = LayersAndTags.Player_Layer;
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.height = 1.8f;
		capsule.radius = 0.3f;
		capsule.center = new Vector3(0f, 0.9f, 0f);
		go.AddComponent<Rigidbody>();
		go.AddComponent<Animator>();
		go.AddComponent<MovementBiped>().capsule = capsule;
		GameObject head = New("Head", go.transform, new Vector3(0f, 1.7f, 0f));
		FullBodyBipedIK body = go.AddComponent<FullBodyBipedIK>();
		body.solver.leftArmChain.nodes[0].transform = New("LeftShoulder", go.transform, new Vector3(-0.2f, 1.45f, 0f)).transform;
		LookAtIK lookAt = go.AddComponent<LookAtIK>();
		lookAt.solver.head.transform = head.transform;
		lookAt.solver.target = New("LookAtIKTarget", go.transform, new Vector3(0f, 1.7f, 2f)).transform;
		Flashlight flashlight = go.AddComponent<Flashlight>();
		flashlight.lightSource = New("FlashlightTip", go.transform, new Vector3(0.2f, 1.3f, 0.3f)).AddComponent<Light>();
		flashlight.MeshHolder = New("FlashlightMesh", go.transform, new Vector3(0.2f, 1.3f, 0.2f));
		flashlight.glassRenderer = Solid(flashlight.MeshHolder);
		flashlight.armOptions.flashlightIK = go.AddComponent<AimIK>();
		flashlight.armOptions.flashlightIK.solver.target = New("FlashlightTarget", go.transform, new Vector3(0.2f, 1.3f, 3f)).transform;
		flashlight.armOptions.animator = go.GetComponent<Animator>();
		Player player = go.AddComponent<Player>();
		go.AddComponent<Torch>().animator = go.GetComponent<Animator>();
		player.CameraHook = New("CameraHook", go.transform, new Vector3(0f, 1.6f, 0f));
		player.lookAtTarget = New("LookAtTarget", go.transform, new Vector3(0f, 1.6f, 2f));
		player.HeadForward = New("HeadForward", go.transform, new Vector3(0f, 1.7f, 0.1f));
		return player;
	}

	public static CameraControl BuildCamera(Player player)
	{
		GameObject go = New("Main Camera", null, player.transform.position + new Vector3(-0.5f, 1.6f, -1.2f));
		// The view is the nested camera that the shake moves.
		GameObject view = New("ShakeCamera", go.transform);
		view.tag = "MainCamera";
		view.AddComponent<Camera>();
		view.AddComponent<AudioListener>();
		view.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
		go.AddComponent<CameraShake>().nestedMainCamera = view.transform;
		go.AddComponent<LookAtTarget>();
		CameraControl control = go.AddComponent<CameraControl>();
		control.actors.Add(player);
		control.objectToOrbit = player.CameraHook;
		control.characterCollider = player.GetComponent<CapsuleCollider>();
		return control;
	}

	static void Ground()
	{
		GameObject ground = New("Ground", null, new Vector3(0f, -0.5f, 0f));
		ground.layer = 10;
		ground.tag = LayersAndTags.Terrain_Tag;
		ground.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
	}

	/// <summary>A game scene: checkpoints group*10 + 0..2 along the path, the player and camera, the scene handler.</summary>
	public static void Level(int group)
	{
		Common();
		// First, so it wakes before any script of the level plays a sound (the sound events are added in Sounds).
		New("UnfabricManager").AddComponent<UnfabricManager>();
		Ground();
		for (int slot = 0; slot < 3; slot++)
		{
			GameObject cp = New("Checkpoint" + slot, null, new Vector3(0f, 0f, slot * 20f));
			cp.AddComponent<BoxCollider>().isTrigger = true;
			cp.GetComponent<BoxCollider>().size = new Vector3(6f, 3f, 2f);
			cp.AddComponent<Checkpoint>().ID = group * 10 + slot;
		}
		Player player = BuildPlayer(Vector3.zero);
		SceneHandler handler = New("SceneHandler").AddComponent<SceneHandler>();
		handler.player = player;
		handler.playerCamera = BuildCamera(player);
		PlayerJobs(group, player);
		Creatures(group, player);
		Story(group, player);
		Sounds(group, player);
		ScriptedEvents(group, player);
	}

	/// <summary>A splash scene: the level's view with the logo (white, so it can fade), music, voice and tape (blank
	/// clips, as the sound bank's), and the main menu.</summary>
	public static void Splash(int group)
	{
		Common();
		Ground();
		Player player = BuildPlayer(new Vector3(0f, 0f, group));
		CameraControl camera = BuildCamera(player);
		GameObject logo = New("Logo", null, new Vector3(0f, 2f, 5f));
		Solid(logo).sharedMaterial.SetColor("_Color", Color.white);
		SplashScreenGDC2016 splash = New("Splash").AddComponent<SplashScreenGDC2016>();
		splash.startPosition = New("StartPosition", null, new Vector3(0f, 2f, 2f));
		splash.cameraObject = camera.gameObject;
		splash.logoRenderer = logo.GetComponent<MeshRenderer>();
		splash.musicSource = SoundSource(New("Music"), SoundClip("splash_music", 60f), true, 0f);
		splash.voiceSource = SoundSource(New("Voice"), SoundClip("splash_voice", 20f), false, 0f);
		splash.tapeSource = SoundSource(New("Tape"), SoundClip("splash_tape", 20f), true, 0f);
	}
}
