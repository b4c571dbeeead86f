/*
 * Drives each creature's level through the shared test host. Level loads a group, places the
 * player and returns the creature, and the tests then run frames until the creature's state
 * machine reaches a named state, read through State. Each stage of a chase or a flight is staged
 * by teleporting the player's transform rather than by walking. A kill is confirmed by the save
 * file's death count and an empty exception list. Walker builds a bare character in group 5 for
 * the movement, sight and head tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The creatures in their levels (shared/JOBS.md 17-22), and the state machine rules they rest on.</summary>
public class CreatureTests : GameTest
{
	/// <summary>
	/// Set by every Level call and read by AssertKilled, so AssertKilled only works after a Level
	/// call in the same test.
	/// </summary>
	Player player;

	/// <summary>Loads the creature's level at its last checkpoint, then puts the player at a spot of the level.</summary>
	T Level<T>(int group, Vector3 playerAt) where T : Component
	{
		StartLevel(group, 2);
		player = Object.FindObjectOfType<Player>();
		// Set after loading, so it overrides the spot where the checkpoint put the player.
		player.transform.position = playerAt;
		// This returns the first object of T found; tests that only need the load use
		// Level<Player> and find the creature by name.
		return Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// This compares the full stateName, so tests use StartsWith where the troll has several loiter
	/// states.
	/// </summary>
	static string State(Component c) { return c.GetComponent<FSMMachine>().currentState.stateName; }

	void AssertKilled(int seconds)
	{
		// The limit is seconds times 60, so AssertKilled(30) waits up to 1800. Deaths must then be
		// exactly 1, so the kill is recorded once.
		RunUntil(() => player.IsDead, seconds * 60);
		Assert.Equal(1, SaveManager.ReadSaveFile().Deaths);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TrollLoitersHearsAFootstepChasesAndKills()
	{
		CH_TrollAI troll = Level<CH_TrollAI>(3, new Vector3(0f, 0f, 120f));
		// At 120 units the troll must still be loitering after 3 seconds, so the later change
		// comes from the registered sound.
		Host.RunSeconds(3);
		Assert.StartsWith("state_Loiter", State(troll));
		AIHearingSystem.RegisterSound(new AISound(player.gameObject, 50f, 1f));
		// With a limit of only 2, state_Investigate must follow the sound almost at once.
		RunUntil(() => State(troll) == "state_Investigate", 2);
		RunUntil(() => State(troll) == "state_Chase", 1800);
		AssertKilled(30);
		// After the kill the troll must still be in state_Attack and not have moved on.
		Assert.Equal("state_Attack", State(troll));
	}

	[Fact]
	public void TrollInvestigatesAGlimpseThenSearchesAndCalmsDown()
	{
		CH_TrollAI troll = Level<CH_TrollAI>(3, new Vector3(0f, 0f, 55f));
		RunUntil(() => State(troll) == "state_Investigate", 600);
		RunUntil(() => State(troll) == "state_Chase", 1800);
		// Back at the origin, 55 units from where it began, the player leaves the chase, so the
		// troll falls back to searching and then loitering.
		player.transform.position = Vector3.zero;
		RunUntil(() => State(troll) == "state_SearchForPlayer", 900);
		RunUntil(() => State(troll).StartsWith("state_Loiter"), 1800);
		Assert.False(player.IsDead);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TrollWandersAroundItsHome()
	{
		CH_TrollAI troll = Level<CH_TrollAI>(3, Vector3.zero);
		// Taken off home and with no range to wander, the next point it picks is home.
		troll.wanderRange = 0f;
		troll.transform.position = troll.HomePosition + Vector3.right * 10f;
		troll.StopWalking();
		Host.RunSeconds(8);
		// A 0.5 unit tolerance after 8 seconds for the 10 units back to home.
		Assert.True(Vector3.Distance(troll.transform.position, troll.HomePosition) < 0.5f);
	}

	[Fact]
	public void WolfWaitsStalksAndKills()
	{
		Wolf wolf = Level<Wolf>(4, new Vector3(0f, 0f, 50f));
		// This is checked before anything runs, so Wait is the wolf's starting state.
		Assert.Equal("Wait", State(wolf));
		RunUntil(() => State(wolf) == "Stalk", 120);
		RunUntil(() => State(wolf) == "Attack", 1800);
		AssertKilled(10);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WolfFleesFromTheFlashlightOrTheWavedTorchAndComesBack(bool flashlight)
	{
		Wolf wolf = Level<Wolf>(4, new Vector3(0f, 0f, 74f));
		if (flashlight) Press(1, KeyCode.Mouse0);
		// There are up to 8 tries of 80: with the flashlight each try only runs on, and with the
		// torch E is held for each. The loop stops as soon as the wolf flees.
		for (int i = 0; i < 8 && State(wolf) != "Flee"; i++)
			if (flashlight) Host.Run(80); else Press(80, KeyCode.E);
		Assert.Equal("Flee", State(wolf));
		float fledFrom = Vector3.Distance(wolf.transform.position, player.transform.position);
		if (flashlight) Press(1, KeyCode.Mouse0);
		RunUntil(() => State(wolf) == "Stalk", 900);
		// It must return to Stalk more than 5 units farther away than where it began to flee.
		Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) > fledFrom + 5f);
		Assert.False(player.IsDead);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BoarSleepsWakesWhenThePlayerComesNearDefendsAndChargesFromItsGuardPath()
	{
		Boar boar = Level<Boar>(6, new Vector3(-36f, 0f, 60f));
		Host.RunSeconds(3);
		Assert.Equal("Idle", State(boar));
		// Stepping 8 units closer along z wakes it.
		player.transform.position = new Vector3(-36f, 0f, 68f);
		RunUntil(() => State(boar) == "BoarDefending", 180);
		// Half a second lets it start toward its guard point before the player moves.
		Host.RunSeconds(0.5f);
		// On its way to the guard point, the player steps into its home behind it.
		player.transform.position = new Vector3(-30f, 0f, 90f);
		RunUntil(() => State(boar) == "Attack", 120);
		AssertKilled(4);
	}

	[Fact]
	public void HuldraCirclesThePlayerThenAttacks()
	{
		Huldra huldra = Level<Huldra>(7, new Vector3(0f, 0f, 50f));
		Assert.Equal("Play", State(huldra));
		// While closing to within 18 units she must stay in Play, so the approach alone does not
		// start the attack.
		RunUntil(() => Vector3.Distance(huldra.transform.position, player.transform.position) < 18f, 900);
		Assert.Equal("Play", State(huldra));
		RunUntil(() => State(huldra) == "Attack", 900);
		// Behind a wall, she follows a path to the player.
		Vector3 between = player.transform.position - huldra.transform.position;
		// The wall is set halfway between them and a unit up, turned along the line between them.
		// At 10 wide and 4 high it blocks the straight path.
		GameObject wall = GameScenes.New("Wall", null, huldra.transform.position + between * 0.5f + Vector3.up);
		wall.transform.rotation = Quaternion.LookRotation(between);
		wall.AddComponent<BoxCollider>().size = new Vector3(10f, 4f, 0.5f);
		Host.RunSeconds(0.5f);
		// Walking half a second after the wall appears shows that she moves around it rather than
		// standing still.
		Assert.True(huldra.IsWalking.IsTrue);
		AssertKilled(15);
	}

	[Fact]
	public void HuldraFleesFromTheFlashlightHidesAndComesBack()
	{
		Huldra huldra = Level<Huldra>(7, new Vector3(0f, 0f, 50f));
		Press(1, KeyCode.Mouse0);
		// The player keeps the beam on her.
		RunUntil(() =>
		{
			// The direction is flattened onto the ground plane so the player only turns about the
			// vertical axis.
			player.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(huldra.transform.position - player.transform.position, Vector3.up));
			return State(huldra) == "Flee";
		}, 2400);
		RunUntil(() => State(huldra) == "Hidden", 900);
		// Hidden is checked as a position far below the level.
		Assert.True(huldra.transform.position.y < -1000f);
		RunUntil(() => State(huldra) == "Play", 900);
		// She must return to Play more than 30 units from the player.
		Assert.True(Vector3.Distance(huldra.transform.position, player.transform.position) > 30f);
		Assert.False(player.IsDead);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DraugKeepsItsDistanceUntilQWatchesItThenKills()
	{
		Draug draug = Level<Draug>(8, new Vector3(-30f, 0f, 55f));
		DraugController vision = Object.FindObjectOfType<DraugController>();
		// The test waits until it follows and has come below z 72, toward the player.
		RunUntil(() => State(draug) == "DraugFollow" && draug.transform.position.z < 72f, 1800);
		// The player steps up to where it is heading: unwatched, it stops short.
		player.transform.position = new Vector3(-30f, 0f, 61f);
		Host.RunSeconds(3);
		Assert.True(Vector3.Distance(draug.transform.position, player.transform.position) > 6f);
		// One press of Q turns the vision on. The swap camera, the watched flag, the first
		// particle system and the vision skybox all change with that single press.
		Press(1, KeyCode.Q);
		Assert.True(vision.SwapCamera.activeSelf && draug.BeingWatched && draug.ParticleSystems[0].isPlaying);
		Assert.Same(vision.SkyboxMaterial, RenderSettings.skybox);
		// A second press undoes all of them.
		Press(1, KeyCode.Q);
		Assert.False(vision.SwapCamera.activeSelf || draug.BeingWatched || draug.ParticleSystems[0].isPlaying);
		// A third press turns the vision on again and is left on. The test then waits until the
		// player and the draug are switched off and the named clone appears.
		Press(1, KeyCode.Q);
		// Kept so the last wait can tell when a newer SceneHandler replaces it after the scene
		// loads again.
		SceneHandler level = SceneHandler.Instance;
		RunUntil(() => !player.gameObject.activeSelf, 600);
		Assert.False(draug.gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("KarenClean(Clone)"));
		AssertKilled(1);
		// No limit is passed here, so the wait relies on RunUntil's default.
		RunUntil(() => SceneHandler.Instance != null && SceneHandler.Instance != level);
	}

	[Fact]
	public void ShadowPeopleWithoutATrackerYetThrowNothing()
	{
		// The controller is built alone in an empty scene. One step must then run without an
		// exception.
		Host.Build(() => new GameObject("ShadowPeople").AddComponent<ShadowPeopleController>());
		Host.Step();
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void NokkenRisesAndChasesInItsWaterZone()
	{
		Nokken nokken = Level<Nokken>(8, new Vector3(30f, 0f, 50f));
		// The first child is the body, whose local height shows how far it has risen.
		Transform body = nokken.transform.GetChild(0);
		Host.RunSeconds(2);
		// With the player at z 50, it is still exactly at (30, 0, 80) after 2 seconds.
		Assert.Equal(new Vector3(30f, 0f, 80f), nokken.transform.position);
		player.transform.position = new Vector3(30f, 0f, 70f);
		RunUntil(() => Vector3.Distance(nokken.transform.position, player.transform.position) < 4.6f, 900);
		Assert.True(body.localPosition.y > -0.1f);
		Assert.True(nokken.GetComponent<Animator>().GetBool("Attack"));
		// With the player back at z 50, two positions taken 2 seconds apart must be equal, so it
		// has stopped chasing.
		player.transform.position = new Vector3(30f, 0f, 50f);
		Host.RunSeconds(1);
		Vector3 stopped = nokken.transform.position;
		Host.RunSeconds(2);
		Assert.Equal(stopped, nokken.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FairyGoesToItsNearestPointAndFliesOffAfterTwoSecondsInTheFlashlight()
	{
		Fairy fairy = Level<Fairy>(6, new Vector3(36f, 0f, 64f));
		Vector3 point = GameObject.Find("FairyPoint0").transform.position;
		// Lit again once back, it waits its two seconds again.
		for (int i = 0; i < 2; i++)
		{
			// This uses exact equality, so it must sit on the point and not just near it.
			RunUntil(() => fairy.transform.position == point, 600);
			Press(1, KeyCode.Mouse0);
			// After 1.5 seconds lit it has not yet gone. After 3 seconds in all it has left along
			// z by more than a unit.
			Host.RunSeconds(1.5f);
			Assert.True(fairy.transform.position == point);
			Host.RunSeconds(1.5f);
			Assert.True(fairy.transform.position.z > point.z + 1f);
			// The light is turned off before the next round, so the second round starts unlit.
			Press(1, KeyCode.Mouse0);
		}
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void GoblinStartsFleesFromSightHidesAndComesOut()
	{
		Goblin goblin = Level<Goblin>(9, Vector3.zero);
		Host.RunSeconds(2);
		// IsType requires exactly StateIdle and not a subtype.
		Assert.IsType<StateIdle>(goblin.GetComponent<FSMMachine>().currentState);
		player.transform.position = new Vector3(0f, 0f, 60f);
		RunUntil(() => State(goblin) == "Flee", 60);
		RunUntil(() => State(goblin) == "Hiding", 900);
		// The hiding spot lies beyond z 110, and its light must be blue while it hides.
		Assert.True(goblin.transform.position.z > 110f);
		Assert.Equal(Color.blue, goblin.GetComponent<Light>().color);
		// It comes out once a rock hides one of its exit points from the player.
		player.transform.position = new Vector3(25f, 0f, 110f);
		RunUntil(() => goblin.GetComponent<FSMMachine>().currentState is StateIdle, 900);
		// Seen again, it flees and hides again for the whole hiding time.
		player.transform.position = goblin.transform.position - Vector3.forward * 20f;
		RunUntil(() => State(goblin) == "Hiding", 900);
		Host.RunSeconds(5);
		Assert.Equal("Hiding", State(goblin));
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(3, "Troll", "state_LoiterWander")]
	[InlineData(4, "Wolf", "Wait")]
	public void HuntersLeaveAPlayerInASafeZoneAlone(int group, string creature, string state)
	{
		Level<Player>(group, new Vector3(0f, 0f, 62f));
		// With the safe-zone flag at 1, after 5 seconds the troll must still be in
		// state_LoiterWander and the wolf in Wait.
		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 1);
		Host.RunSeconds(5);
		Assert.Equal(state, State(GameObject.Find(creature).transform));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HuldraFleesFromAPlayerByALantern()
	{
		// Starting only 3 units along z, she must flee within 120.
		Huldra huldra = Level<Huldra>(7, new Vector3(0f, 0f, 3f));
		RunUntil(() => State(huldra) == "Flee", 120);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BoarGoesBackToDefendingWhenThePlayerEscapes()
	{
		Boar boar = Level<Boar>(6, new Vector3(-30f, 0f, 74f));
		RunUntil(() => State(boar) == "Attack", 600);
		// Moving the player to z 40 takes it out of reach, so the boar must go back to defending
		// without a kill.
		player.transform.position = new Vector3(-30f, 0f, 40f);
		RunUntil(() => State(boar) == "BoarDefending", 600);
		Assert.False(player.IsDead);
	}

	[Fact]
	public void DraugGivesUpBeyondThirtyUnitsAndGoesHome()
	{
		Draug draug = Level<Draug>(8, new Vector3(-30f, 0f, 60f));
		RunUntil(() => draug.GetComponent<FSMMachine>().currentState is DraugFollow, 600);
		RunUntil(() => draug.transform.position.z < 72f, 900);
		// At z 20 the player is out of range, so the draug must go idle within 60 and then return
		// to within a unit of SpawnLocation.
		player.transform.position = new Vector3(-30f, 0f, 20f);
		RunUntil(() => State(draug) == "DraugIdle", 60);
		RunUntil(() => Vector3.Distance(draug.transform.position, draug.SpawnLocation) < 1f, 900);
	}

	/// <summary>A bare character in a level without creatures, built as the creatures are, with a head when asked.</summary>
	Character Walker(bool head = false)
	{
		// Group 5 has no creatures, and the walker stands 10 units along x from the player at the
		// origin.
		Level<Player>(5, Vector3.zero);
		Character c = null;
		// c is set inside the Build callback and read once Build returns.
		Host.Build(() =>
		{
			c = GameScenes.Creature<Character>("Walker", new Vector3(10f, 0f, 0f));
			if (head) GameScenes.Head(c, 1f);
		});
		return c;
	}

	[Fact]
	public void AWalkerSeesATargetStraightAheadAtAnyHeading()
	{
		Character c = Walker();
		// A 4 degree heading is not aligned to an axis, so the sight check must use the
		// character's own forward.
		c.transform.rotation = Quaternion.Euler(0f, 4f, 0f);
		GameObject target = new GameObject("Target");
		target.transform.position = c.transform.position + c.transform.forward * 3f;
		Assert.True(c.CanSeeObject(target));
	}

	[Fact]
	public void AWalkerReachesTheEndOfItsPathAndItsCallbackCanStartTheNextMove()
	{
		Character c = Walker();
		Vector3 a = new Vector3(10f, 0f, 3f), b = new Vector3(13f, 0f, 3f);
		var ends = new List<Character.MoveCompleteStatus>();
		float left = 0f;
		// The callback records each end and starts the move to b only on the first. ends must hold
		// a single Finished, so the second move never reports the first one's end.
		c.MoveTo(a, 1f, 0f, (status, n, total, time, target) =>
		{
			ends.Add(status);
			// The distance at callback time, under 0.1, shows that a was really reached.
			left = Vector3.Distance(c.transform.position, a);
			if (ends.Count == 1) c.MoveTo(b);
		});
		RunUntil(() => ends.Count > 0, 600);
		Assert.True(left < 0.1f);
		RunUntil(() => Vector3.Distance(c.transform.position, b) < 0.1f, 600);
		Assert.Equal(new[] { Character.MoveCompleteStatus.Finished }, ends);
	}

	[Fact]
	public void AMoveThatRestartsWhenInterruptedHearsOfOneStop()
	{
		Character c = Walker();
		int interrupted = 0;
		Character.TraversePathEndDelegate again = null;
		again = (status, n, total, time, target) =>
		{
			// The callback restarts the move on each interruption, up to 3. One StopWalking must
			// report exactly one interruption, so the restarted move is not also stopped by the
			// same call.
			if (status == Character.MoveCompleteStatus.Interrupted && ++interrupted < 3) c.MoveTo(Vector3.zero, 1f, 0f, again);
		};
		c.MoveTo(Vector3.zero, 1f, 0f, again);
		c.StopWalking();
		Assert.Equal(1, interrupted);
	}

	[Fact]
	public void AHeadTurnsAllTheWayToAPointSetOnce()
	{
		Character c = Walker(true);
		Vector3 head = c.transform.position + Vector3.up;
		// The goal is 5 units to the right at head height, a 90 degree turn.
		Vector3 goal = head + c.transform.right * 5f;
		c.SetLookAtTarget(goal);
		Host.RunSeconds(1);
		// The IK target's direction must be within 2 degrees of the goal after one second,
		// although the point was set only once.
		Assert.True(Vector3.Angle(c.GetComponent<RootMotion.FinalIK.LookAtIK>().solver.target.position - head, goal - head) < 2f);
	}

	[Fact]
	public void GoToPointsHelperGoesWithTheCharacter()
	{
		Character c = Walker();
		c.GoToPoint(new Vector3(10f, 0f, 5f));
		// Destroying the character must also remove its helper, named after it, within 2 steps.
		Object.Destroy(c.gameObject);
		Host.Run(2);
		Assert.Null(GameObject.Find("HelperTransform (Walker)"));
	}

	[Fact]
	public void WolvesSharingAMaterialGlowEachByItsOwnFire()
	{
		Wolf wolf = Level<Wolf>(4, new Vector3(0f, 0f, 40f));
		Wolf brother = null;
		Host.Build(() =>
		{
			// The brother shares the first wolf's material, and only the first wolf is set on
			// fire.
			brother = GameScenes.Creature<Wolf>("Brother", new Vector3(10f, 0f, 80f), 0.4f, 1f);
			brother.wolfRenderer = brother.gameObject.AddComponent<MeshRenderer>();
			brother.wolfRenderer.sharedMaterial = wolf.wolfRenderer.sharedMaterial;
			brother.particles = new List<ParticleSystem>();
			brother.waitingSpots = wolf.waitingSpots;
			brother.hidingSpots = wolf.hidingSpots;
		});
		wolf.SetOnFire();
		Host.RunSeconds(0.5f);
		Assert.True(wolf.wolfRenderer.material.GetColor("_EmissionColor").r > 0.5f);
		// The brother's emission must stay at 0, so the first wolf's glow does not reach the
		// shared material.
		Assert.Equal(0f, brother.wolfRenderer.material.GetColor("_EmissionColor").r);
	}

	[Fact]
	public void HuldraPlaysOnTheGroundNearAPlayerByItsEdge()
	{
		// Seen from the player, she stands by the ground's edge (z 200): her farthest play spots lie beyond it.
		Huldra huldra = Level<Huldra>(7, new Vector3(0f, 0f, 188f));
		huldra.transform.position = new Vector3(0f, 0f, 199f);
		Host.RunSeconds(3);
		// She must still be beyond z 195 after 3 seconds.
		Assert.True(huldra.transform.position.z > 195f);
	}

	[Fact]
	public void DraugFollowsSteadilyWithinALongerFollowRange()
	{
		Draug draug = Level<Draug>(8, new Vector3(-30f, 0f, 45f));
		// With a follow range of 40 it must stay in DraugFollow for 60 steps in a row.
		draug.FollowRange = 40f;
		RunUntil(() => State(draug) == "DraugFollow", 600);
		for (int i = 0; i < 60; i++, Host.Step())
			Assert.Equal("DraugFollow", State(draug));
	}

	[Fact]
	public void DraugFadesFullyInAndOutWithTheVision()
	{
		Draug draug = Level<Draug>(8, new Vector3(-30f, 0f, 20f));
		// Reads the material's private properties dictionary by reflection to get its Opacity.
		var opacity = typeof(Material).GetField("properties", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		// The first Q fades it in to 1 and the second fades it out to 0, each given 1.5 seconds.
		foreach (float shown in new[] { 1f, 0f })
		{
			Press(1, KeyCode.Q);
			Host.RunSeconds(1.5f);
			Assert.Equal(shown, ((Dictionary<string, object>)opacity.GetValue(draug.Renderer.material))["Opacity"]);
		}
	}
}
