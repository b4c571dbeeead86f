/*
 * Checks the levels' scripted events, puzzles, cutscenes and sky through the test host. Level
 * loads a group and runs one second. Walk teleports the player along z and runs on. Each test then
 * reads the results from scene objects, global variables, overlays and the save file. Some tests
 * build a lone EventPlay with Host.Build to check triggering, aborting and requirements without a
 * level.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Scripted events, puzzles, set pieces, the sky and its lights (shared/JOBS.md 26-29).</summary>
public class EventTests : GameTest
{
	/// <summary>
	/// Looked up on each use, so it follows the Player of whichever scene is loaded.
	/// </summary>
	static Transform Player { get { return Object.FindObjectOfType<Player>().transform; } }
	/// <summary>
	/// The first overlay in the list, whose opacity the fade checks read.
	/// </summary>
	static OverlayImages.Overlay Black { get { return OverlayImages.Instance.allOverlays[0]; } }

	/// <summary>Loads a level at its first checkpoint and runs it past the events' first cooldown.</summary>
	static void Level(int group)
	{
		StartLevel(group);
		Host.RunSeconds(1f);
	}

	/// <summary>Puts the player on the level's path at z, facing along it, and runs on.</summary>
	static void Walk(float z, float seconds = 0.2f)
	{
		// x is always 0, and only the position is set: the rotation stays as it was.
		Player.position = new Vector3(0f, 0f, z);
		Host.RunSeconds(seconds);
	}

	[Fact]
	public void PassingTheYardGateLetsTheArrivalRunItsSteps()
	{
		Level(0);
		EventPlay arrival = Find<EventPlay>("Arrival");
		GameObject lantern = arrival.eventsToPlay[1].objectToManipulate;
		// Reaching z 12 directly triggers nothing. Only after passing 6 and 8 does coming back to
		// 12 start the arrival.
		Walk(12f);
		Assert.False(arrival.triggered || lantern.activeSelf);
		Walk(6f);
		Walk(8f);
		Walk(12f, 1.2f);
		Assert.True(lantern.activeSelf);
		Assert.Null(GameObject.Find("YardGate"));
		Assert.True(Find<AudioSource>("Bell").isPlaying);
		Assert.Equal(1, GlobalVariables.Instance.GetValue("outhouse_help"));
		Assert.True(Find<Animator>("Espen").GetBool("Knock"));
		// Mid-fade the overlay is at 0.5 to 3 decimal places, and 2.5 seconds later it is clear.
		Assert.Equal(0.5f, Black.opacity, 3);
		Host.RunSeconds(2.5f);
		Assert.Equal(0f, Black.opacity);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheOuthouseDoorOpensOnAnInteractPressWithinReach()
	{
		Level(0);
		// Sets the flag the arrival sets, so the door can be tried without playing the arrival.
		GlobalVariables.Instance.SetValue("outhouse_help", 1);
		EventPlay door = Find<EventPlay>("OuthouseDoorSpot");
		Walk(11f, 0.5f);
		Press(2, KeyCode.E);
		Assert.False(door.triggered);
		// At z 11 the press did nothing, but at 14.5 the door is within reach.
		Walk(14.5f, 0.5f);
		Press(2, KeyCode.E);
		Assert.False(door.eventsToPlay[1].rigidbody.isKinematic);
		Assert.True(SaveManager.ReadSaveFile().IsDoorOpened(1));
	}

	[Fact]
	public void ARepeatableEventFiresAgainOnlyAfterItsCooldown()
	{
		Level(0);
		// Two seconds at z 25 fire the creak once. 1.5 seconds more passes the cooldown and it
		// fires again.
		Walk(25f, 2f);
		Assert.Equal(1, GlobalVariables.Instance.GetValue("floor_creaks"));
		Host.RunSeconds(1.5f);
		Assert.Equal(2, GlobalVariables.Instance.GetValue("floor_creaks"));
	}

	[Fact]
	public void AnAbortedEventReportsDoneAndRunsAgainWhenTriggered()
	{
		EventPlay e = null;
		Host.Build(() => e = new GameObject("E").AddComponent<EventPlay>());
		e.repeatable = true;
		// A single step adds 1 to count after a 1 second wait, so the abort lands before it runs.
		e.eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.VARIABLE_ADD, variableName = "count", variableValue = 1, timedWaitBeforeStep = 1f });
		e.TriggerEvent();
		e.AbortEvent();
		Assert.True(e.IsDonePlaying());
		e.TriggerEvent();
		Host.RunSeconds(1.5f);
		// The count is exactly 1, so the aborted run added nothing.
		Assert.Equal(1, GlobalVariables.Instance.GetValue("count"));
	}

	[Theory]
	[InlineData(EventTriggerRequirement.GVEvaluate.EQUALS, 2, false)]
	[InlineData(EventTriggerRequirement.GVEvaluate.EQUALS, 3, true)]
	[InlineData(EventTriggerRequirement.GVEvaluate.GREATER_THAN, 2, true)]
	[InlineData(EventTriggerRequirement.GVEvaluate.LESS_THAN, 3, false)]
	public void AVariableRequirementComparesTheStoredValue(EventTriggerRequirement.GVEvaluate how, int value, bool holds)
	{
		EventPlay e = null;
		Host.Build(() => e = new GameObject("E").AddComponent<EventPlay>());
		// The requirement names Rune while the value is stored under rune, so the lookup must
		// ignore case. With 3 stored, EQUALS 3 and GREATER_THAN 2 hold, but EQUALS 2 and LESS_THAN
		// 3 do not.
		e.requirements.Add(new EventTriggerRequirement { requirementType = EventTriggerRequirement.RequirementType.GLOBAL_VARIABLE, evaluationMethod = how, variableName = "Rune", variableValue = value });
		GlobalVariables.Instance.SetValue("rune", 3);
		Assert.Equal(holds, e.RequirementsFulfilled());
	}

	[Fact]
	public void ResettingTheVariablesLeavesOneObjectWithNoneSet()
	{
		GlobalVariables.Instance.SetValue("rune", 3);
		// The values are cleared at once. After a step there must be exactly one GlobalVariables,
		// and it must be the Instance.
		GlobalVariables.Reset();
		Assert.Equal(0, GlobalVariables.Instance.GetValue("rune"));
		Host.Step();
		Assert.Same(GlobalVariables.Instance, Object.FindObjectsOfType<GlobalVariables>().Single());
	}

	static void Turn(string keys)
	{
		foreach (char k in keys)
		{
			// Each character must be a KeyCode name, or Enum.Parse throws. Each key is pressed for
			// one step, with 0.3 seconds between keys.
			Press(1, (KeyCode)Enum.Parse(typeof(KeyCode), k.ToString()));
			Host.RunSeconds(0.3f);
		}
	}

	[Fact]
	public void TheCodeLockOpensTheCellarOnlyWithItsCode()
	{
		Level(2);
		CodeLock codeLock = Find<CodeLock>("CodeLock");
		Rigidbody door = codeLock.unlockEvent.eventsToPlay[0].rigidbody;
		Walk(4.5f, 0.5f);
		Press(2, KeyCode.E);
		Host.RunSeconds(1.2f);
		// Nine moves leave the cellar door kinematic, and the tenth, an A, completes the code.
		Turn("DDDSDSAAA");
		Assert.True(door.isKinematic);
		Turn("A");
		Assert.False(door.isKinematic);
		Assert.True(SaveManager.ReadSaveFile().IsDoorOpened(2));
		Assert.True(codeLock.trigger.triggered && codeLock.movement.enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheLetterPuzzleOpensTheGateInTheRightOrderOnlyAndStaysSolved()
	{
		Level(2);
		Puzzle puzzle = Find<Puzzle>("LetterPuzzle");
		Rigidbody gate = puzzle.success.eventsToPlay[0].rigidbody;
		Walk(12.5f);
		// Holding W for 120 walks the player into the shut gate, which stops it between z 13.5 and
		// 13.7.
		Press(120, KeyCode.W);
		Assert.InRange(Player.position.z, 13.5f, 13.7f);
		for (int i = 0; i < 6; i++)
		{
			Assert.True(gate.isKinematic);
			// Triggers the buttons whose letters spell the string in order, checking before each
			// one that the gate is still shut.
			puzzle.puzzleButtons.First(b => b.Letter == "omtmot"[i]).trigger.TriggerEvent();
			Host.RunSeconds(0.6f);
		}
		Assert.False(gate.isKinematic);
		Assert.True(SaveManager.ReadSaveFile().IsDoorOpened(3));
		Assert.All(puzzle.puzzleButtons, b => Assert.True(b.trigger.triggered));
		// Once solved, the same walk takes the player past z 16.
		Press(120, KeyCode.W);
		Assert.True(Player.position.z > 16f);
	}

	[Fact]
	public void TheLitFlameWallStopsThePlayerUntilThePageIsRead()
	{
		Level(0);
		ParticleSystem fire = GameObject.Find("FlameWall/BlackFire").GetComponent<ParticleSystem>();
		Assert.True(fire.isPlaying);
		Walk(24f);
		Press(120, KeyCode.W);
		// The wall stops the player between z 25.3 and 25.5 until PageRead is triggered. After
		// that the player passes 27 and the fire stops.
		Assert.InRange(Player.position.z, 25.3f, 25.5f);
		Find<EventPlay>("PageRead").TriggerEvent();
		Press(120, KeyCode.W);
		Assert.True(Player.position.z > 27f);
		Assert.False(fire.isPlaying);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheRevivalCountsPressesAndEndsWithItsCutscene()
	{
		Level(5);
		RessurectionAttempt revival = Find<RessurectionAttempt>("Revival");
		Walk(4f);
		for (int i = 0; i < 10; i++)
		{
			// Before the tenth press, Q is tried after 10 seconds and Grief must stay at 0, so the
			// cutscene cannot start early.
			if (i == 9)
			{
				Host.RunSeconds(10f);
				Press(1, KeyCode.Q);
				Host.RunSeconds(2f);
				Assert.Equal(0f, revival.actors[0].GetFloat("Grief"));
			}
			Press(1, KeyCode.E);
			Host.RunSeconds(1.3f);
		}
		Assert.Equal(10, revival.buttonPress);
		Host.RunSeconds(10f);
		Press(1, KeyCode.Q);
		Host.RunSeconds(2f);
		// After all ten presses, Q starts the cutscene: Grief is about halfway 2 seconds in and
		// reaches 1 by 4.5 seconds.
		Assert.InRange(revival.actors[0].GetFloat("Grief"), 0.4f, 0.6f);
		Host.RunSeconds(2.5f);
		Assert.Equal(1f, revival.actors[0].GetFloat("Grief"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OdinsBoatBurnsAwayWhenThePlayerReachesTheShore()
	{
		Level(2);
		GameObject boat = GameObject.Find("OdinBoat");
		ParticleSystem fire = boat.transform.Find("Fire").GetComponent<ParticleSystem>();
		Walk(28f);
		// At z 28 the smoke starts at once. A second later the renderer is off and the fire plays,
		// and two seconds after that the fire has stopped.
		Assert.True(boat.transform.Find("Smoke").GetComponent<ParticleSystem>().isPlaying);
		Host.RunSeconds(1f);
		Assert.False(boat.GetComponent<Renderer>().enabled);
		Assert.True(fire.isPlaying);
		Host.RunSeconds(2f);
		Assert.False(fire.isPlaying);
		boat.GetComponent<DissolveEffect>().Reset();
		Assert.True(boat.GetComponent<Renderer>().enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void PestaTurnsToLeaveWhenSeenButNotBehindAWall(bool wall, bool leaves)
	{
		Level(1);
		GameObject pesta = GameObject.Find("Pesta");
		// With useRaycast on, the test wall on layer 11 can block Pesta's view of the player.
		pesta.GetComponent<PestaGoAway>().useRaycast = true;
		if (wall)
		{
			GameObject blocker = GameScenes.New("Wall", null, new Vector3(3f, 1f, 32f));
			blocker.layer = 11; // GraphicsCollider
			blocker.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.5f);
		}
		Player.position = new Vector3(3f, 0f, 28f);
		Host.RunSeconds(1.5f);
		// Pesta counts as turning to leave when forward.z is above -0.9, that is, when it no
		// longer faces straight along -z.
		Assert.Equal(leaves, pesta.transform.forward.z > -0.9f);
	}

	[Fact]
	public void ReleasingTheMouseOffTheBoatDoesNothing()
	{
		Level(2);
		GameObject boat = GameObject.Find("OdinBoat");
		Player.position = new Vector3(6f, 0f, 25f);
		Host.RunSeconds(0.5f);
		// A click on the boat's screen position burns it. After Reset, a click 3 units to its side
		// leaves it whole.
		Input.mousePosition = Camera.main.WorldToScreenPoint(boat.transform.position);
		Press(1, KeyCode.Mouse0);
		Host.RunSeconds(1.2f);
		Assert.False(boat.GetComponent<Renderer>().enabled);
		boat.GetComponent<DissolveEffect>().Reset();
		Input.mousePosition = Camera.main.WorldToScreenPoint(boat.transform.position - Vector3.right * 3f);
		Press(1, KeyCode.Mouse0);
		Host.RunSeconds(1.2f);
		Assert.True(boat.GetComponent<Renderer>().enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheGdcEndingGlidesTheCameraAndLoadsCheckpoint20()
	{
		Level(1);
		// After 22 seconds at z 46 the scene is still Level1, and it must change to Level2 within
		// 300 at checkpoint 20.
		Walk(46f, 22f);
		Assert.Equal("Level1", ActiveScene);
		RunUntil(() => ActiveScene == "Level2", 300);
		Assert.Equal(20, SceneHandler.CurrentProgress);
	}

	[Fact]
	public void ThePreviewEndFadesInAndLoadsCheckpoint30OnAKey()
	{
		Level(2);
		// After 1.5 seconds at z 46 the boat is gone and the last overlay is fully opaque.
		Walk(46f, 1.5f);
		Assert.Null(GameObject.Find("OdinBoat"));
		Assert.Equal(1f, OverlayImages.Instance.allOverlays.Last().opacity);
		Press(1, KeyCode.Space);
		RunUntil(() => ActiveScene == "Level3", 300);
		Assert.Equal(30, SceneHandler.CurrentProgress);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AKeyOnTheEndScreenReturnsToTheMainMenu()
	{
		Level(5);
		Walk(44f, 23f);
		Press(1, KeyCode.Space);
		RunUntil(() => ActiveScene == "Splash5", 300);
		// One step after the load lets the menu scene show its main panel.
		Host.Step();
		Assert.True(Object.FindObjectOfType<Menu>().MainMenuPanel.gameObject.activeSelf);
	}

	[Fact]
	public void TheCreditsScrollToTheEndWithTheirMusicThenHandOverToTheSplash()
	{
		Level(9);
		Walk(46f);
		MusicAutoScroll credits = null;
		// Polls for the credits object, assigning it inside the condition.
		RunUntil(() => (credits = Object.FindObjectOfType<MusicAutoScroll>()) != null, 180);
		Assert.True(SaveManager.ReadSaveFile().IsItemUnlocked(39) && SaveManager.ReadSaveFile().IsItemUnlocked(42));
		AudioSource music = credits.backgroundMusic;
		// Runs just past endDelay before the music ends. The scroll must then be at the bottom, 0,
		// while the music still plays.
		Host.RunSeconds(music.clip.length - credits.endDelay + 0.1f);
		Assert.Equal(0f, credits.scrollRect.verticalNormalizedPosition);
		Assert.True(music.isPlaying);
		// The limit is endDelay in frames plus 60.
		RunUntil(() => ActiveScene == "Splash9", (int)(credits.endDelay * 60f) + 60);
		Host.Step();
		Assert.True(Object.FindObjectOfType<Menu>().MainMenuPanel.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheDawnTriggerMovesTheSunLightsAndFogForwardOnly()
	{
		Level(0);
		Skydome sky = Object.FindObjectOfType<Skydome>();
		Vector3 sun = sky.celestialBodies[1].gameObject.transform.position;
		float night = sky.ambientFog.Visibility;
		Walk(30f, 8.5f);
		// At z 30 for 8.5 seconds the sky reaches 0.5: the sun has moved, the fog has thinned,
		// lights[1] is brighter than 1 and lights[0] is off.
		Assert.Equal(0.5f, sky.skyProgress);
		Assert.NotEqual(sun, sky.celestialBodies[1].gameObject.transform.position);
		Assert.True(sky.ambientFog.Visibility > night);
		Assert.True(sky.lights[1].lightSource.intensity > 1f && !sky.lights[0].lightSource.enabled);
		// Fading back toward 0.3 must not lower the progress, so it stays at 0.5.
		Skydome.FadeSkyProgress(0.3f, 1f);
		Host.RunSeconds(1.2f);
		Assert.Equal(0.5f, sky.skyProgress);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASkyEnabledBeforeTheMainCameraRendersIntoItsTextureOnceOneComes()
	{
		// Registers a material under this resource path before the sky is built.
		Resources.Register("SkyRenderTexture/SkyRTMaterial", () => new Material(Shader.Find("Unlit/Texture")));
		Skydome sky = null;
		Host.Build(() =>
		{
			sky = GameScenes.New("Skydome").AddComponent<Skydome>();
			for (int i = 0; i < 5; i++) GameScenes.Solid(GameScenes.New("Dome" + i, sky.transform));
		});
		// The main camera comes in a later Build, so the sky is enabled with no main camera
		// present.
		Host.Build(() => { GameObject view = GameScenes.New("View"); view.tag = "MainCamera"; view.AddComponent<Camera>(); });
		Host.Step();
		// The SkyCam camera must have a render texture, and the sky's material must show that same
		// texture.
		RenderTexture target = GameObject.Find("SkyCam").GetComponent<Camera>().targetTexture;
		Assert.NotNull(target);
		Assert.Same(target, sky.skyRTMaterial.mainTexture);
	}

	[Theory]
	[InlineData(0.2f, LightShadows.Soft, LightShadows.None)]
	[InlineData(0.5f, LightShadows.None, LightShadows.Soft)]
	public void OnlyTheBrightestDirectionalLightCastsShadows(float progress, LightShadows moon, LightShadows sun)
	{
		Level(0);
		Skydome.SetSkyProgress(progress);
		Host.Step();
		Skydome sky = Object.FindObjectOfType<Skydome>();
		// At 0.2 the moon, lights[0], casts soft shadows and the sun none; at 0.5 the roles are
		// swapped.
		Assert.Equal(moon, sky.lights[0].lightSource.shadows);
		Assert.Equal(sun, sky.lights[1].lightSource.shadows);
	}
}
