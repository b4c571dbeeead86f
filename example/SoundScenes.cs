using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

public static partial class GameScenes
{
	/// <summary>Footstep surfaces (WorldSurfaces' names) and speed variations of the player's footstep events.</summary>
	static readonly string[] FootstepSurfaces = { "Forest", "Rock", "Wood", "Snow", "Water", "Puddle", "Moss" };
	static readonly string[] FootstepPaces = { "", "Sprint", "Sneak" };

	/// <summary>
	/// The sound events, music zones and footsteps of the levels (shared/JOBS.md 25): every level holds the sound
	/// bank (the events the scripts play by name) under its UnfabricManager, the main mixer, and the player's
	/// footsteps and breathing; level 0 a stream, a water wheel, a branch on the path, a wooden bridge and a
	/// music zone past the flame wall.
	/// </summary>
	static void Sounds(int group, Player player)
	{
		UnfabricManager manager = Object.FindObjectOfType<UnfabricManager>();
		manager.logWarnings = true;
		SoundBank(manager.transform);
		AudioMixer mixer = new AudioMixer { name = "MainMixer" };
		foreach (string g in new[] { "Master", "Ambience", "SFX", "Doors", "Dialogue", "Music", "MenuSounds" })
			mixer.groups.Add(new AudioMixerGroup { name = g });
		Object.FindObjectOfType<AudioManager>().MainMixer = mixer;

		FootstepSounds steps = player.gameObject.AddComponent<FootstepSounds>();
		steps.movement = player.GetComponent<MovementBiped>();
		steps.useGroundVariations = steps.sprintSneakVariations = steps.emitAISound = true;
		player.gameObject.AddComponent<StrideEvents>();
		player.gameObject.AddComponent<Breathing>();

		if (group != 0) return;
		GameObject stream = New("Stream", null, new Vector3(6f, 0f, 10f));
		SoundSource(stream, SoundClip("river_loop", 6f), true, 12f);
		stream.AddComponent<LoopedEnvironmentSound>();

		GameObject wheel = New("WaterWheel", null, new Vector3(6f, 1.5f, 12f));
		wheel.AddComponent<Rigidbody>().angularVelocity = new Vector3(1f, 0f, 0f);
		ObjectMoveNoise noise = wheel.AddComponent<ObjectMoveNoise>();
		noise.noiseSource = ObjectMoveNoise.NoiseSource.AngularVelocity;
		var noises = (List<MoveNoise>)typeof(ObjectMoveNoise).GetField("moveNoises", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(noise);
		noises.Add(new MoveNoise { moveAudio = SoundClip("wood_creak_loop", 3f), velocityRange = new Vector2(0f, 2f) });

		GameObject branch = New("Branch", null, new Vector3(0f, 0.1f, 19f));
		SoundTrigger(branch, new Vector3(2f, 0.4f, 0.6f));
		branch.AddComponent<TG_StepOnNoise>();

		GameObject bridge = New("Bridge", null, new Vector3(0f, -0.03f, 40f));
		bridge.AddComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 6f);
		bridge.AddComponent<Surface>().surfaceName = "Wood";

		GameObject zone = New("MusicZone", null, new Vector3(0f, 1f, 30f));
		SoundTrigger(zone, new Vector3(8f, 3f, 1f));
		MusicTrigger music = zone.AddComponent<MusicTrigger>();
		music.audioSource = SoundSource(New("ForestMusic", zone.transform), SoundClip("forest_theme", 90f), true, 0f);
		music.maxVolume = 0.8f;
	}

	/// <summary>The events the scripts play by name, each a child object named as the event with its AudioSource.</summary>
	static void SoundBank(Transform parent)
	{
		foreach (string surface in FootstepSurfaces)
			foreach (string pace in FootstepPaces)
			{
				UnfabricEvent step = SoundEvent(parent, "PlayerFootstep" + surface + pace, 0.4f, false, 20f);
				for (int i = 1; i < 3; i++) step.randomClips.Add(SoundClip(step.name + "_" + i, 0.4f));
				step.randomPitchVariance = new Vector2(-0.1f, 0.1f);
				step.randomVolumeVariance = new Vector2(-0.2f, 0f);
			}
		SoundEvent(parent, "PlayerSliding", 1f, true, 20f).fadeOutTime = 0.3f;
		foreach (string breath in new[] { "WalkingBreath", "RunningBreath" })
		{
			UnfabricEvent e = SoundEvent(parent, breath, 4f, true, 10f);
			e.fadeInTime = 0.5f;
			e.fadeOutTime = 1f;
		}
		UnfabricEvent tape = SoundEvent(parent, "TapeLoop", 3f, true, 0f);
		tape.fadeInTime = tape.fadeOutTime = 0.5f;
		SoundEvent(parent, "BlackFire", 5f, true, 30f).fadeOutTime = 1f;
		foreach (string e in new[] { "TrollRunBreathe", "WolfBurnIce", "WolfBurnFire" }) SoundEvent(parent, e, 3f, true, 40f).fadeOutTime = 0.5f;
		foreach (string e in new[] { "StepOnBranch", "FlashlightOn", "FlashlightOff", "PagePickup", "DoorCreakOpen", "WolfPain", "WolfLowGrowl",
			"BoarScreech", "BoarGrunt", "BoarScream", "HuldraScream", "HuldraRandomHiss", "HuldraPain", "TrollGroan", "TrollAnger" })
			SoundEvent(parent, e, 1.5f, false, 40f);
		foreach (string e in new[] { "PagePickupStinger", "DeathFromWolf", "DeathFromBoar", "DeathFromHuldra", "DeathFromTroll" }) SoundEvent(parent, e, 3f, false, 0f);
		foreach (string e in new[] { "DeathMusic", "EspenToiletMusic" }) SoundEvent(parent, e, 20f, false, 0f);
	}

	/// <summary>An event with a blank clip; a max distance of 0 makes it a 2D sound (music, stingers, the tape).</summary>
	static UnfabricEvent SoundEvent(Transform parent, string name, float seconds, bool loop, float maxDistance)
	{
		GameObject go = New(name, parent);
		SoundSource(go, SoundClip(name.ToLowerInvariant(), seconds), loop, maxDistance);
		return go.AddComponent<UnfabricEvent>();
	}

	static AudioSource SoundSource(GameObject go, AudioClip clip, bool loop, float maxDistance)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.playOnAwake = false;
		source.spatialBlend = maxDistance > 0f ? 1f : 0f;
		source.maxDistance = maxDistance > 0f ? maxDistance : 500f;
		return source;
	}

	static void SoundTrigger(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
	}

	/// <summary>The sound art is absent: a blank clip of the length (8 kHz mono, no samples).</summary>
	static AudioClip SoundClip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false); }
}

/// <summary>
/// Stands in for the events on the player's walk and run animation clips (the clips are absent): each stride of
/// the cycle sends FootstepAnimationEvent to the body. The animator's Forward (1 walking, 2 sprinting) is the
/// play rate, as the blend tree's speed would be.
/// </summary>
public class StrideEvents : MonoBehaviour
{
	public float stridesPerSecond = 2f;
	Animator animator;
	float phase;

	void Awake() { animator = GetComponent<Animator>(); }

	void Update()
	{
		phase += animator.GetFloat("Forward") * stridesPerSecond * Time.deltaTime;
		if (phase < 1f) return;
		phase -= 1f;
		SendMessage("FootstepAnimationEvent");
	}
}
