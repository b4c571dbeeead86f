/*
 * Exercises UnfabricManager's event and resource playback, the music zone, footsteps, breathing
 * and the noise of moving objects in level 0. Play calls return an UnfabricPlayProcess whose
 * audioSource the tests inspect, while IsEventActive is queried by event name and, optionally, by
 * the object the sound belongs to. Spot places a source a set distance right of the camera, which
 * lets tests compare a near source at 3 metres, a mid one at 30 and one out of range at 60. Logged
 * swaps Console.Out for a StringWriter to capture what a call logs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Sound events, music zones, footsteps, breathing and moving-object noise (shared/JOBS.md 25).</summary>
public class SoundTests : GameTest
{
	Player player;

	/// <summary>
	/// The extra Step lets the player spawn before it is looked up.
	/// </summary>
	void StartLevel()
	{
		StartLevel(0);
		Host.Step();
		player = Object.FindObjectOfType<Player>();
	}

	/// <summary>
	/// Creates a new object on each call, so calling it only for a position leaves an extra object
	/// in the scene.
	/// </summary>
	GameObject Spot(float metresFromCamera) { return GameScenes.New("Spot", null, Camera.main.transform.position + Vector3.right * metresFromCamera); }

	static string Logged(System.Action action)
	{
		TextWriter console = System.Console.Out;
		var log = new StringWriter();
		System.Console.SetOut(log);
		// The previous writer is restored in finally, so a failing assertion inside the action
		// does not leave the console captured.
		try { action(); } finally { System.Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void LevelEventPlaysAtItsLocationUntilItsClipEndsOrAStopFadesItOutFromItsVolume()
	{
		StartLevel();
		GameObject spot = Spot(3f);
		UnfabricPlayProcess branch = UnfabricManager.PlayEvent("StepOnBranch", spot);
		Host.Step();
		Assert.Equal(spot.transform.position, branch.audioSource.transform.position);
		Assert.True(branch.audioSource.isPlaying);
		Assert.True(UnfabricManager.IsEventActive("StepOnBranch", spot));
		// Activity is tracked per source object: the same event is not active for the player.
		Assert.False(UnfabricManager.IsEventActive("StepOnBranch", player.gameObject));
		Host.RunSeconds(1.6f);
		// The branch sound ends on its own within 1.6 seconds.
		Assert.False(UnfabricManager.IsEventActive("StepOnBranch"));

		spot.transform.position = Spot(30f).transform.position;
		UnfabricPlayProcess troll = UnfabricManager.PlayEvent("TrollRunBreathe", spot);
		Host.RunSeconds(4f);
		Assert.True(UnfabricManager.IsEventActive("TrollRunBreathe", spot));
		float volume = troll.audioSource.volume;
		UnfabricManager.StopEvent("TrollRunBreathe", spot);
		Host.Step();
		// One step after the stop the volume is 90 to 100 percent of where it was, so the fade
		// starts from the current volume and not from full.
		Assert.InRange(troll.audioSource.volume, volume * 0.9f, volume);
		Host.RunSeconds(0.3f);
		Assert.True(UnfabricManager.IsEventActive("TrollRunBreathe", spot));
		Host.RunSeconds(0.3f);
		// Still active 0.3 seconds after the stop and gone by 0.6, so the fade-out lasts between
		// the two.
		Assert.False(UnfabricManager.IsEventActive("TrollRunBreathe", spot));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ResourcePlaysUnderItsClipNameAndUnknownNamesAreLoggedNotThrown()
	{
		StartLevel();
		AudioSource template = GameScenes.New("Voice").AddComponent<AudioSource>();
		UnfabricPlayProcess voice = UnfabricManager.PlayResource("Dialogue/ENG/stage001_mother_in_game_012", template);
		// A resource is tracked under the clip name after the last slash of its path, and it ends
		// once the clip length plus 0.1 seconds has passed.
		Assert.True(UnfabricManager.IsEventActive("stage001_mother_in_game_012"));
		Host.RunSeconds(voice.audioSource.clip.length + 0.1f);
		Assert.False(UnfabricManager.IsEventActive("stage001_mother_in_game_012"));

		string log = Logged(() =>
		{
			// Unknown names return null and log the name instead of throwing; both calls run
			// inside Logged so the text is captured.
			Assert.Null(UnfabricManager.PlayEvent("NoSuchEvent", player.gameObject));
			Assert.Null(UnfabricManager.PlayResource("Dialogue/ENG/no_such_clip", template));
		});
		Assert.Contains("NoSuchEvent", log);
		Assert.Contains("no_such_clip", log);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ResourcePlayedTwiceKeepsItsClipLoadedUntilTheSecondEnds()
	{
		StartLevel();
		AudioSource template = GameScenes.New("Voice").AddComponent<AudioSource>();
		UnfabricPlayProcess first = UnfabricManager.PlayResource("Dialogue/ENG/stage001_mother_in_game_012", template);
		AudioClip clip = first.audioSource.clip;
		Host.RunSeconds(1f);
		UnfabricManager.PlayResource("Dialogue/ENG/stage001_mother_in_game_012", template);
		// By now the first play, started 1 second earlier, would have ended, but the second still
		// runs, and the shared clip must stay loaded for it.
		Host.RunSeconds(clip.length - 0.5f);
		Assert.True(UnfabricManager.IsEventActive(clip.name));
		Assert.Equal(AudioDataLoadState.Loaded, clip.loadState);
	}

	[Fact]
	public void ARandomStartAtAnotherPitchEndsWithItsClipAndResumesWhereItWouldBe()
	{
		StartLevel();
		foreach (string name in new[] { "StepOnBranch", "TrollRunBreathe" })
		{
			UnfabricManager.GetEvent(name).randomizeFileStart = true;
			UnfabricManager.GetEvent(name).AudioSource.pitch = 0.5f;
		}
		UnfabricPlayProcess branch = UnfabricManager.PlayEvent("StepOnBranch", Spot(3f));
		// At half pitch the clip lasts twice as long: from a start 1 second before its end, it
		// plays for 2 seconds.
		float left = (branch.audioSource.clip.length - branch.audioSource.time) / 0.5f;
		Host.RunSeconds(left - 0.1f);
		Assert.True(UnfabricManager.IsEventActive("StepOnBranch"));
		Host.RunSeconds(0.2f);
		Assert.False(UnfabricManager.IsEventActive("StepOnBranch"));

		GameObject spot = Spot(30f);
		UnfabricPlayProcess troll = UnfabricManager.PlayEvent("TrollRunBreathe", spot);
		float start = troll.audioSource.time, at = Time.time;
		// Moving the source 30 metres further away stops it; moving it back resumes it.
		spot.transform.position += Vector3.right * 30f;
		Host.RunSeconds(0.5f);
		Assert.False(troll.audioSource.isPlaying);
		spot.transform.position -= Vector3.right * 30f;
		Host.Step();
		Assert.True(troll.audioSource.isPlaying);
		// The position keeps advancing while silent at half speed, wrapping at the clip's end;
		// e.g. a start at 2 with 0.5 seconds away resumes near 2.25.
		Assert.Equal((start + (Time.time - at) * 0.5f) % troll.audioSource.clip.length, troll.audioSource.time, 1);
	}

	[Fact]
	public void PooledSoundIsMutedBeyondItsDistanceFadesPastHalfOfItAndStopsWhilePaused()
	{
		StartLevel();
		GameObject spot = Spot(60f);
		UnfabricPlayProcess troll = UnfabricManager.PlayEvent("TrollRunBreathe", spot);
		Host.Step();
		// Out of range the source is silent, but the event still counts as active.
		Assert.False(troll.audioSource.isPlaying);
		Assert.True(UnfabricManager.IsEventActive("TrollRunBreathe", spot));

		spot.transform.position = Spot(30f).transform.position;
		Host.Step();
		Assert.True(troll.audioSource.isPlaying);
		// At 30 metres the sound plays at about half volume.
		Assert.InRange(troll.audioSource.volume, 0.45f, 0.55f);

		Press(1, KeyCode.Escape);
		// Pausing stops the pooled sound, and unpausing starts it again.
		Assert.False(troll.audioSource.isPlaying);
		Press(1, KeyCode.Escape);
		Assert.True(troll.audioSource.isPlaying);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ActiveSoundWhoseLoopDidNotStartIsRestartedByTheManager()
	{
		StartLevel();
		GameObject manager = Object.FindObjectOfType<UnfabricManager>().gameObject;
		// With the manager inactive when PlayEvent runs, the sound cannot start; after
		// reactivation the manager starts it within a step, and it then ends as usual.
		manager.SetActive(false);
		UnfabricManager.PlayEvent("StepOnBranch", Spot(3f));
		manager.SetActive(true);
		Host.Step();
		Assert.True(UnfabricManager.IsEventActive("StepOnBranch"));
		Host.RunSeconds(1.6f);
		Assert.False(UnfabricManager.IsEventActive("StepOnBranch"));
	}

	[Fact]
	public void RandomClipsAllPlayOncePerPassWithPitchAndVolumeInTheirRanges()
	{
		StartLevel();
		UnfabricEvent step = UnfabricManager.GetEvent("PlayerFootstepForest");
		var played = Enumerable.Range(0, 6).Select(i =>
		{
			UnfabricPlayProcess p = UnfabricManager.PlayEvent("PlayerFootstepForest", player.gameObject);
			Host.RunSeconds(0.05f);
			Assert.InRange(p.audioSource.pitch, 0.9f, 1.1f);
			Assert.InRange(p.audioSource.volume, 0.79f, 1f);
			return p.audioSource.clip;
		}).ToList();
		// Each run of three plays holds three different clips, so no clip repeats until all have
		// played once.
		Assert.Equal(3, played.Take(3).Distinct().Count());
		Assert.Equal(3, played.Skip(3).Distinct().Count());
		Assert.All(played, c => Assert.Contains(c, step.randomClips));
	}

	[Fact]
	public void LevelStartFadesTheMixerVolumesUp()
	{
		StartLevel();
		AudioMixer mixer = AudioManager.Instance.MainMixer;
		Host.RunSeconds(1.1f);
		Assert.True(mixer.GetFloat("MusicVolume", out float music));
		// Mixer floats are in decibels; 0 after 1.1 seconds means the music volume has faded fully
		// up.
		Assert.Equal(0f, music, 3);
	}

	[Fact]
	public void LeavingTheMusicZoneForwardsFadesItsMusicInAndBackwardsOut()
	{
		StartLevel();
		MusicTrigger zone = Object.FindObjectOfType<MusicTrigger>();
		AudioSource music = zone.audioSource;
		// One unit below the trigger's transform; standing there for three frames, then moving two
		// units along z, counts as leaving through one side.
		Vector3 at = zone.transform.position - Vector3.up;
		player.transform.position = at;
		Host.Run(3);
		player.transform.position = at + Vector3.forward * 2f;
		Host.RunSeconds(2.5f);
		Assert.True(music.isPlaying);
		// Leaving forward starts the music and fades it in: 0.3 to 0.5 after 2.5 seconds, and
		// maxVolume after 5.5.
		Assert.InRange(music.volume, 0.3f, 0.5f);
		Host.RunSeconds(3f);
		Assert.Equal(zone.maxVolume, music.volume);

		player.transform.position = at;
		Host.Run(3);
		player.transform.position = at - Vector3.forward * 2f;
		Host.RunSeconds(5.5f);
		// Leaving backward fades it to 0 and stops it within 5.5 seconds.
		Assert.Equal(0f, music.volume);
		Assert.False(music.isPlaying);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LeavingTheMusicZoneForwardsMidFadeOutFadesTheRunningMusicBackIn()
	{
		StartLevel();
		MusicTrigger zone = Object.FindObjectOfType<MusicTrigger>();
		AudioSource music = zone.audioSource;
		Vector3 at = zone.transform.position - Vector3.up;
		foreach (float side in new[] { 1f, -1f, 1f })
		{
			player.transform.position = at;
			Host.Run(3);
			player.transform.position = at + Vector3.forward * 2f * side;
			Host.RunSeconds(2f);
		}
		Assert.True(music.isPlaying);
		// The three exits take about 6 seconds, so a playback time of 5.5 to 7 shows the music
		// started on the first exit was faded back in and not restarted.
		Assert.InRange(music.time, 5.5f, 7f);
	}

	[Fact]
	public void FootstepPlaysTheSurfaceUnderfootAndIsHeardWithinItsRange()
	{
		StartLevel();
		Input.SetKey(KeyCode.W, true);
		// Walking without any Surface underfoot plays the forest footsteps.
		RunUntil(() => UnfabricManager.IsEventActive("PlayerFootstepForest", player.gameObject), 120);
		player.transform.position = Object.FindObjectOfType<Surface>().transform.position;
		RunUntil(() => UnfabricManager.IsEventActive("PlayerFootstepWood", player.gameObject), 120);
		Vector3 feet = player.transform.position;
		// The wooden step is heard 9 metres away but not 12; a sprint step reaches 12.
		Assert.Contains(AIHearingSystem.GetHeardSounds(feet + Vector3.right * 9f, 0f), s => s.source == player.gameObject);
		Assert.DoesNotContain(AIHearingSystem.GetHeardSounds(feet + Vector3.right * 12f, 0f), s => s.source == player.gameObject);

		Input.SetKey(KeyCode.LeftShift, true);
		RunUntil(() => UnfabricManager.IsEventActive("PlayerFootstepWoodSprint", player.gameObject), 120);
		Assert.Contains(AIHearingSystem.GetHeardSounds(player.transform.position + Vector3.right * 12f, 0f), s => s.source == player.gameObject);
		Input.SetKey(KeyCode.LeftShift, false);
		player.transform.position = GameObject.Find("Water").transform.position;
		RunUntil(() => UnfabricManager.IsEventActive("PlayerFootstepWater", player.gameObject), 120);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FootstepOnATexturedFloorPlaysItsTextureWithoutCopyingTheMaterial()
	{
		StartLevel();
		// The floor's top face sits 0.02 below the player's feet, so its texture decides the
		// surface.
		GameObject floor = GameScenes.New("Floor", null, player.transform.position - Vector3.up * 0.03f);
		floor.AddComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 6f);
		Material material = GameScenes.Solid(floor).sharedMaterial;
		material.mainTexture = new Texture2D(4, 4) { name = "wood_floor" };
		Input.SetKey(KeyCode.W, true);
		RunUntil(() => UnfabricManager.IsEventActive("PlayerFootstepWood", player.gameObject), 120);
		// The renderer must keep the same shared material; reading Renderer.material would have
		// made a copy.
		Assert.Same(material, floor.GetComponent<Renderer>().sharedMaterial);
	}

	[Theory]
	[InlineData("wood_floor", "Wood")]
	[InlineData("puddlewater", "Puddle")]
	[InlineData("Cliff_rock", "Rock")]
	[InlineData("no_texture", "Forest")]
	public void TextureNamesGiveTheirSurface(string texture, string surface)
	{
		// Texture names map to a surface by their content; a name that matches nothing falls back
		// to Forest.
		Assert.Equal(surface, WorldSurfaces.TextureNameToSurfaceName(texture));
	}

	[Fact]
	public void BreathingTurnsToRunningBreathAfterASprintAndBackAfterRest()
	{
		StartLevel();
		Assert.True(UnfabricManager.IsEventActive("WalkingBreath", player.gameObject));
		player.transform.position = new Vector3(-10f, 0f, 0f);
		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.LeftShift, true);
		RunUntil(() => UnfabricManager.IsEventActive("RunningBreath", player.gameObject), 300);
		Host.RunSeconds(1.1f);
		// 1.1 seconds after running breath starts, walking breath must have stopped, and it
		// returns once the keys are released.
		Assert.False(UnfabricManager.IsEventActive("WalkingBreath", player.gameObject));
		Input.ReleaseAll();
		RunUntil(() => UnfabricManager.IsEventActive("WalkingBreath", player.gameObject), 300);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SteppingOnTheBranchSnapsItOnceACooldownAndTellsTheListeners()
	{
		StartLevel();
		TG_StepOnNoise branch = Object.FindObjectOfType<TG_StepOnNoise>();
		// Five seconds pass before the first step onto the branch.
		Host.RunSeconds(5f);
		player.transform.position = branch.transform.position;
		Host.Run(2);
		Assert.True(UnfabricManager.IsEventActive("StepOnBranch", branch.gameObject));
		// The snap is heard from 50 metres away and is attributed to the branch, not to the
		// player.
		Assert.Contains(AIHearingSystem.GetHeardSounds(branch.transform.position + Vector3.right * 50f, 0f), s => s.source == branch.gameObject);
		player.transform.position -= Vector3.forward * 2f;
		Host.RunSeconds(2f);
		player.transform.position = branch.transform.position;
		Host.Run(2);
		// Stepping on again two seconds later plays nothing, so the cooldown lasts longer than
		// that.
		Assert.False(UnfabricManager.IsEventActive("StepOnBranch", branch.gameObject));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TurningWheelCreaksBySpeedAndIsSwitchedOffFarFromTheCamera()
	{
		StartLevel();
		ObjectMoveNoise wheel = Object.FindObjectsOfType<ObjectMoveNoise>().Single();
		AudioSource creak = wheel.GetComponent<AudioSource>();
		Host.RunSeconds(1.6f);
		Assert.True(creak.enabled && creak.isPlaying);
		// Resting, the creak plays at pitch 1 and volume 1.
		Assert.Equal(1f, creak.pitch, 2);
		Assert.Equal(1f, creak.volume);
		wheel.GetComponent<Rigidbody>().angularVelocity = new Vector3(0.2f, 0f, 0f);
		Host.Run(3);
		// An angular velocity of 0.2 on x brings the pitch to 0.84 and the volume to 0.5 within
		// three frames.
		Assert.Equal(0.84f, creak.pitch, 2);
		Assert.Equal(0.5f, creak.volume, 2);
		wheel.transform.position = Camera.main.transform.position + Vector3.right * 40f;
		Host.RunSeconds(0.6f);
		// Forty metres from the camera the source is switched off within 0.6 seconds.
		Assert.False(creak.enabled || creak.isPlaying);
		Assert.Empty(Host.Exceptions);
	}
}
