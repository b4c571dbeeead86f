/*
 * Plays levels through the test host and checks the player's behaviour by holding keys or axes,
 * teleporting the player, running frames and measuring positions, angles, animator flags and
 * component state. The player field is set only by Level, after the level has run, so every test
 * that reads it must call Level first; MoveTo teleports and then gives five frames for triggers to
 * react. A few tests build a minimal scene with Host.Build and GameScenes.New instead of loading a
 * level. Speeds are measured over fixed frame counts, so the tolerances assume frames of the
 * host's standard length.
 */
using System.Reflection;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

/// <summary>The player's jobs (shared/JOBS.md 13-16): walk, sneak, sprint and look; flashlight and torch;
/// collectibles; rails and zones.</summary>
public class PlayerTests : GameTest
{
	/// <summary>
	/// Null in the tests that build their own scene instead of calling Level.
	/// </summary>
	Player player;

	/// <summary>Plays the level of the group from its first checkpoint, after its first second.</summary>
	void Level(int group)
	{
		StartLevel(group);
		Host.Run(59);
		// Looked up after the run so that the spawned player already exists.
		player = Object.FindObjectOfType<Player>();
	}

	/// <summary>
	/// Height is always set to 0; the five frames let trigger volumes notice the teleport.
	/// </summary>
	void MoveTo(float x, float z) { player.transform.position = new Vector3(x, 0f, z); Host.Run(5); }


	/// <summary>
	/// Removes the vertical part and normalizes, so two results compare heading only; a vector
	/// pointing straight up gives the zero vector.
	/// </summary>
	static Vector3 Flat(Vector3 v) { return Vector3.ProjectOnPlane(v, Vector3.up).normalized; }

	[Theory]
	[InlineData(KeyCode.None, 1.5f)]
	[InlineData(KeyCode.LeftShift, 4.5f)]
	[InlineData(KeyCode.LeftControl, 0.8f)]
	public void KeysWalkSprintOrSneakTheWayTheCameraLooks(KeyCode key, float speed)
	{
		Level(0);
		// For the walking row this sets KeyCode.None to false, so only W is held.
		Input.SetKey(key, key != KeyCode.None);
		Input.SetKey(KeyCode.W, true);
		// Twenty frames to reach steady speed before the 30 measured frames; doubling the 30-frame
		// distance gives metres per second, e.g. a sprint of 4.5 covers 2.25.
		Host.Run(20);
		Vector3 start = player.transform.position;
		Host.Run(30);
		Vector3 moved = player.transform.position - start;
		Assert.InRange(moved.magnitude * 2f, speed - 0.05f, speed + 0.05f);
		// A dot product above 0.98 keeps the walk within about 11.5 degrees of the camera's
		// heading.
		Assert.True(Vector3.Dot(moved.normalized, Flat(Camera.main.transform.forward)) > 0.98f);
		// After 50 frames the blend values must be exactly 1 or 0, not still easing.
		Assert.Equal(key == KeyCode.LeftShift ? 1f : 0f, player.Movement.outputInfo.sprintAmount);
		Assert.Equal(key == KeyCode.LeftControl ? 1f : 0f, player.Movement.outputInfo.crouchAmount);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(3f, 50f, 70f)]
	[InlineData(-3f, 65f, 55f)]
	public void TheMouseOrbitsTheCameraWithinItsPitchLimitsAndTheFlashlightFollows(float mouseY, float limit, float fieldOfView)
	{
		Level(0);
		Vector3 before = Flat(Camera.main.transform.forward);
		Input.SetAxis("k_Mouse_X", 2f);
		Host.Run(10);
		// Ten frames of mouse X must turn the heading between 5 and 30 degrees.
		Assert.InRange(Vector3.Angle(before, Flat(Camera.main.transform.forward)), 5f, 30f);
		Input.SetAxis("k_Mouse_Y", mouseY);
		Host.Run(90);
		Vector3 forward = Camera.main.transform.forward;
		// The angle between forward and its flat projection is the pitch; 90 frames of held mouse
		// Y pin it at the limit, 50 looking up and 65 looking down, with at most 0.1 over.
		Assert.InRange(Vector3.Angle(forward, Flat(forward)), limit - 2f, limit + 0.1f);
		Assert.Equal(mouseY > 0, forward.y > 0);
		// The field of view follows the pitch direction: 70 at the upper limit and 55 at the lower
		// one.
		Assert.Equal(fieldOfView, Camera.main.fieldOfView, 1f);
		Vector3 aim = player.Flashlight.armOptions.flashlightIK.solver.target.position - Camera.main.transform.position;
		// The flashlight's IK target must stay within 8 degrees of where the camera looks.
		Assert.InRange(Vector3.Angle(forward, aim), 0f, 8f);
	}

	[Theory]
	[InlineData(false, 1f / 60f)]
	[InlineData(false, 1f / 30f)]
	[InlineData(true, 1f / 60f)]
	[InlineData(true, 1f / 30f)]
	public void TheMouseAndTheStickTurnTheCameraAsFastAtAnyFrameRate(bool stick, float deltaTime)
	{
		Level(0);
		Vector3 before = Flat(Camera.main.transform.forward);
		// The mouse moves 60 units a second, as deltas per frame; the stick is held half way.
		if (stick) Input.SetAxis("x_RStick_X", 0.5f); else Input.SetAxis("k_Mouse_X", 60f * deltaTime);
		// The mouse delta per frame is 60 times deltaTime, so both rates add up to 30 units in
		// half a second; the same 19 to 26 degree turn at 30 and at 15 frames shows the turn does
		// not depend on frame count.
		Host.RunSeconds(0.5f, deltaTime);
		Assert.InRange(Vector3.Angle(before, Flat(Camera.main.transform.forward)), 19f, 26f);
	}

	[Theory]
	[InlineData(-0.5f, 0f)]
	[InlineData(0.2f, 0.1f)]
	public void ALookDirectionPutsTheOrbitPointAtTheHorizontalOffsetFromTheNewView(float right, float forward)
	{
		Level(0);
		CameraControl control = Object.FindObjectOfType<CameraControl>();
		control.offsetOptions.horizontalOffset = new Vector2(right, forward);
		control.SetLookDirection(Vector3.right);
		// Adding maxDistance along the new view to the control's position gives the orbit point;
		// its offset from the camera hook, measured on the control's own right and forward axes,
		// must equal horizontalOffset, e.g. -0.5 right and 0 forward.
		Vector3 offset = control.transform.position + Vector3.right * control.maxDistance - player.CameraHook.transform.position;
		Assert.Equal(right, Vector3.Dot(offset, control.transform.right), 2);
		Assert.Equal(forward, Vector3.Dot(offset, control.transform.forward), 2);
	}

	[Theory]
	[InlineData("", true)]
	[InlineData("paused", false)]
	[InlineData("occupied", false)]
	[InlineData("broken", false)]
	public void LeftMouseTogglesTheFlashlightUnlessPausedOccupiedOrBroken(string state, bool toggles)
	{
		Level(0);
		if (state == "paused") Press(1, KeyCode.Escape);
		if (state == "occupied") GameManager.Instance.PlayerOccupied = true;
		if (state == "broken") player.Flashlight.BreakFlashlight();
		Press(1, KeyCode.Mouse0);
		// The flag and the light's object must agree.
		Assert.Equal(toggles, player.Flashlight.Activated);
		Assert.Equal(toggles, player.Flashlight.lightSource.gameObject.activeSelf);
		// A second click turns a toggled light off again; in the blocked states it stays off.
		Press(1, KeyCode.Mouse0);
		Assert.False(player.Flashlight.Activated);
	}

	[Fact]
	public void EWavesTheTorchAndItsFireRisesThenDecays()
	{
		Level(1);
		Assert.Equal(1f, player.Torch.FireStrength);
		Press(1, KeyCode.E);
		// E lifts the fire from 1 to 1.75 on that frame; 1.2 seconds later it is between 1.1 and
		// 1.75, and by 2 seconds it is exactly back at 1.
		Assert.Equal(1.75f, player.Torch.FireStrength);
		Host.RunSeconds(1.2f);
		Assert.InRange(player.Torch.FireStrength, 1.1f, 1.75f);
		Host.RunSeconds(0.8f);
		Assert.Equal(1f, player.Torch.FireStrength);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PickingUpAPageWhileWalkingShowsItsTextAndEscapeUnlocksIt()
	{
		Level(0);
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		MoveTo(0f, 2f);
		// The chandelier light must exist before the pickup; afterwards it and the page mesh are
		// both gone.
		Assert.NotNull(GameObject.Find("Chandelier/MainLight"));
		// W is still held while E is pressed, so the pickup has to stop a walking player.
		Input.SetKey(KeyCode.W, true);
		Host.Run(10);
		Press(1, KeyCode.E);
		PickUpManager manager = Find<PickUpManager>("PickUpManager");
		RunUntil(() => manager.OverlayGameObject.activeSelf, 120);
		Vector3 reading = player.transform.position;
		Host.Run(30);
		// The position is unchanged over 30 frames while the overlay is open, even though W is
		// still held.
		Assert.Equal(reading, player.transform.position);
		Assert.Equal(new[] { "[NOR] Collectible 0 name", "Eriks Journal", "[NOR] Collectible 0 text" }, new[] { manager.Title.text, manager.Subtitle.text, manager.OverlayText.text });
		Assert.True(GameManager.Instance.PlayerOccupied);
		Press(1, KeyCode.Escape);
		RunUntil(() => !GameManager.Instance.PlayerOccupied, 120);
		// Escape closes the overlay and frees the player without leaving the game paused.
		Assert.False(manager.OverlayGameObject.activeSelf || GameManager.Instance.GamePaused);
		Assert.True(SaveManager.ReadSaveFile().IsItemUnlocked(0));
		Assert.Contains("\"unlocks\":[1,", System.IO.File.ReadAllText(System.IO.Path.Combine(dataPath, "Savefile.json")));
		Assert.Null(GameObject.Find("Chandelier/MainLight") ?? GameObject.Find("Page/PageMesh"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void EachStoryIdNamesItsOwnStory()
	{
		// Story ids 1 to 4 each give a different name, passed as a method group.
		Assert.Equal(new[] { "Eriks Journal", "Villagers", "Veslefrikk", "Troll eating contest" }, System.Linq.Enumerable.Select(new[] { 1, 2, 3, 4 }, PickUp.StoryFromSID));
	}

	[Fact]
	public void TheMapPansAndZoomsUntilBack()
	{
		Level(0);
		MoveTo(2f, 20f);
		Press(1, KeyCode.E);
		ItemPanView map = Find<ItemPanView>("Map");
		RunUntil(() => map.gui.gameObject.activeSelf, 90);
		// Opening the map puts the camera exactly at the overview point.
		Assert.Equal(map.Overview.position, Camera.main.transform.position);
		// Holding Shift for 30 frames zooms in, lowering the camera; holding D then pans toward
		// positive x.
		Press(30, KeyCode.LeftShift);
		Vector3 zoomed = Camera.main.transform.position;
		Assert.True(zoomed.y < map.Overview.position.y);
		Press(30, KeyCode.D);
		Assert.True(Camera.main.transform.position.x > zoomed.x);
		Press(1, KeyCode.Escape);
		// Escape must close the map, reset its trigger and free the player in one go.
		Assert.False(map.gui.gameObject.activeSelf || map.trigger.triggered || GameManager.Instance.PlayerOccupied);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheRailWalksThePlayerAlongItsPointsAndHandsInputBack()
	{
		Level(1);
		OnRails rails = Find<OnRails>("Rail");
		Vector3 start = player.transform.position;
		// With no input the rail carries the player more than 0.4 forward in 60 frames.
		Host.Run(60);
		Assert.True(player.transform.position.z > start.z + 0.4f);
		// The rail object deactivates when the ride ends, within 1200 frames.
		RunUntil(() => !rails.gameObject.activeSelf, 1200);
		Assert.True(player.transform.position.x > 1f && player.transform.position.z > 8f);
		Assert.True(rails.lockValues && rails.ConstantSprint == 1f && GameObject.Find("RailGate") == null);
		start = player.transform.position;
		// After the rail hands input back, S alone moves the player backward.
		Press(30, KeyCode.S);
		Assert.True(player.transform.position.z < start.z - 0.5f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WaterSlowsThePlayerUntilLeft()
	{
		Level(0);
		MoveTo(0f, 10f);
		Assert.True(player.Animator.GetBool("Water"));
		Vector3 start = player.transform.position;
		Press(30, KeyCode.LeftShift, KeyCode.W);
		// Sprint-walking for 30 frames in water covers only 0.3 to 0.4, against the 2.25 a dry
		// sprint covers in the same time.
		Assert.InRange((player.transform.position - start).magnitude, 0.3f, 0.4f);
		MoveTo(0f, 20f);
		Assert.False(player.Animator.GetBool("Water"));
	}

	[Theory]
	[InlineData("", 1f, 1)]
	[InlineData("CaveOpen", 0f, 0)]
	public void NearingTheCaveDarkensTheScreenAndFiresItsEventOnce(string requiredVariable, float darkest, int events)
	{
		Level(0);
		// An empty variable lets the screen darken; with CaveOpen required but never set, nothing
		// darkens and no event fires.
		Find<DarkenScreenByProximity>("CaveMouth").requiredVariable = requiredVariable;
		// Made repeatable so that a count of 1 after more than 60 frames inside shows the event
		// fires only once per entry.
		Find<EventPlay>("CaveMouth").repeatable = true;
		MoveTo(0f, 44f);
		// At z 44 the overlay is at 40 to 55 percent of its final darkness, and at z 47.2 it
		// reaches it fully.
		Assert.InRange(OverlayImages.Instance.allOverlays[0].opacity, darkest * 0.4f, darkest * 0.55f);
		MoveTo(0f, 47.2f);
		Host.Run(60);
		Assert.Equal(darkest, OverlayImages.Instance.allOverlays[0].opacity);
		Assert.Equal(events, GlobalVariables.Instance.GetValue("CaveEntered"));
	}

	[Fact]
	public void DeathThrowsTheFlashlightAndTheCameraFollowsIt()
	{
		Level(0);
		// Camera control is already disabled one step after Die, and 60 frames later the camera is
		// within 2.5 of the thrown flashlight.
		player.SendMessage("Die", 5f);
		Host.Step();
		FN_DeathFlashlightControl thrown = Object.FindObjectOfType<FN_DeathFlashlightControl>();
		Assert.False(Object.FindObjectOfType<CameraControl>().enabled);
		Host.Run(60);
		Assert.True((Camera.main.transform.position - thrown.transform.position).magnitude < 2.5f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnImpactShakesTheCameraNearItOnly()
	{
		Level(0);
		Transform shake = Camera.main.transform;
		CameraShake.AddImpactShake(2f, 10f, new Vector3(30f, 0f, 0f));
		Host.Run(5);
		// A shake 30 units away leaves the camera's local position at exactly zero.
		Assert.Equal(Vector3.zero, shake.localPosition);
		CameraShake.AddImpactShake(2f, 10f, player.transform.position);
		Host.Run(5);
		// A shake at the player moves the camera by more than 0.002, which decays below 0.0002
		// within 60 frames.
		Assert.True(shake.localPosition.magnitude > 0.002f);
		Host.Run(60);
		Assert.True(shake.localPosition.magnitude < 0.0002f);
	}

	[Fact]
	public void TheVelocityOffsetStartsAtItsOffset()
	{
		Transform parent = null, child = null;
		Host.Build(() =>
		{
			parent = GameScenes.New("Parent", null, new Vector3(100f, 0f, 0f)).transform;
			child = GameScenes.New("Child", parent, new Vector3(0f, 1f, 0f)).transform;
			child.gameObject.AddComponent<FN_OffsetByParentVelocity>();
		});
		Host.Run(2);
		// Two frames after building, the child sits at its plain offset from the parent.
		Assert.Equal(new Vector3(100f, 1f, 0f), child.position);
		// Moving the parent one unit over 60 steps leaves the child about one unit ahead of it on
		// z.
		for (int i = 0; i < 60; i++) { parent.position += Vector3.forward / 60f; Host.Step(); }
		Assert.InRange(child.position.z - parent.position.z, 0.95f, 1.05f);
	}

	[Fact]
	public void TheHandTouchesAWallStraightAhead()
	{
		FullBodyBipedIK ik = null;
		Host.Build(() =>
		{
			GameObject body = GameScenes.New("Body");
			ik = body.AddComponent<FullBodyBipedIK>();
			ik.solver.leftArmChain.nodes[0].transform = GameScenes.New("Shoulder", body.transform, new Vector3(-0.2f, 1.45f, 0f)).transform;
			body.AddComponent<TouchEnvironment>().bodyIK = ik;
			// The wall box spans z 0.3 to 0.5 ahead of the shoulder at z 0; the hand effector must
			// end close to z 0.2 with nearly full weight.
			GameScenes.New("Wall", null, new Vector3(0f, 1.2f, 0.4f)).AddComponent<BoxCollider>().size = new Vector3(0.6f, 1f, 0.2f);
		});
		Host.Run(120);
		Assert.True(ik.solver.leftHandEffector.positionWeight > 0.9f);
		Assert.InRange(ik.solver.leftHandEffector.position.z, 0.19f, 0.21f);
	}

	[Fact]
	public void TheChandeliersLightFlickersAroundItsIntensityAndPlace()
	{
		Level(0);
		Light light = Find<Light>("Chandelier/MainLight");
		float last = 0f;
		int crossings = 0;
		for (int i = 0; i < 120; i++)
		{
			Host.Step();
			// The base intensity is 1; each frame it may stray at most 0.075 and change at most
			// 0.03.
			float offset = light.intensity - 1f;
			Assert.InRange(offset, -0.075f, 0.075f);
			Assert.InRange(offset - last, -0.03f, 0.03f);
			Assert.True(light.transform.localPosition.magnitude <= 0.052f);
			// A sign change of the offset from one frame to the next counts as one crossing of the
			// base intensity.
			if (offset * last < 0f) crossings++;
			last = offset;
		}
		// Seven to ten crossings in 120 frames means the light keeps wavering around its intensity
		// instead of holding still or flipping every frame.
		Assert.InRange(crossings, 7, 10);
	}
}
