/*
 * Plays looping movement sounds whose volume and pitch follow a rigidbody's speed or spin. Each
 * MoveNoise band adds its own AudioSource in Awake, and the component makes sure a
 * LoopedEnvironmentSound exists to switch those sources by camera distance. Every frame the body's
 * linear or angular speed goes to all bands in list order, with the last one flagged so it does
 * not fade out at the top of its range.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class ObjectMoveNoise : MonoBehaviour {
	private Rigidbody body;
	public NoiseSource noiseSource = NoiseSource.Velocity;
	float lastVelocity;
	[SerializeField]
	List<MoveNoise> moveNoises = new List<MoveNoise>();
	
	LoopedEnvironmentSound loopScript;
	
	public enum NoiseSource {
		Velocity,
		AngularVelocity
	}
	// Use this for initialization
	void Awake () {
		body = GetComponent<Rigidbody>();
		foreach (var noise in moveNoises) {
			noise.Awake(gameObject);
		}
		if (loopScript == null) {
			loopScript = GetComponent<LoopedEnvironmentSound>();
		}
		if (loopScript == null) {
			loopScript = gameObject.AddComponent<LoopedEnvironmentSound>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// If the loop manager registered before the bands added their sources, its list is shorter
		// than the band count and is rebuilt here.
		if (loopScript.loopedSources.Count < moveNoises.Count) {
			loopScript.RegisterAudioSources();
		}
		float currentVelocity;
		if (noiseSource == NoiseSource.Velocity) {
			currentVelocity = body.velocity.magnitude;
		} else {
			currentVelocity = body.angularVelocity.magnitude;
		}
		for (int i = 0; i < moveNoises.Count; i++) {
			moveNoises[i].Update(currentVelocity, lastVelocity, i == moveNoises.Count-1);
		}
		lastVelocity = currentVelocity;
	}
}


/// <summary>
/// One speed band that maps a speed range onto the pitch and volume of its own looping source and
/// can fire a stop event on a sudden halt.
/// </summary>
[System.Serializable]
public class MoveNoise {
	private GameObject gameObject;

	public AudioClip moveAudio;
	private AudioSource moveAudioSource;

	public Vector2 velocityRange = new Vector2(0f, 1f);
	public Vector2 volumeRange = new Vector2(0, 1f);
	public Vector2 pitchRange = new Vector2(0.8f, 1.2f);

	public string stopSoundEvent;
	float lastStopSound = 0;

	public void Awake(GameObject gameObject) {
		this.gameObject = gameObject;
		moveAudioSource = gameObject.AddComponent<AudioSource>();
		moveAudioSource.clip = moveAudio;
		// The source is routed to the last mixer group matching Doors, if there is one.
		var mixerGroup = AudioManager.Instance.MainMixer.FindMatchingGroups("Doors");
		if (mixerGroup.Length > 0) {
			moveAudioSource.outputAudioMixerGroup = mixerGroup[mixerGroup.Length-1];
		}
		moveAudioSource.volume = 0;
		moveAudioSource.loop = true;
		moveAudioSource.rolloffMode = AudioRolloffMode.Linear;
		moveAudioSource.minDistance = 0;
		// Linear rolloff out to 25 units; the loop manager also uses this maxDistance to switch
		// the source on and off.
		moveAudioSource.maxDistance = 25;
		moveAudioSource.spatialBlend = 1;
		moveAudioSource.spread = 60;
		moveAudioSource.Play();

	}

	public void Update(float velocity, float lastVelocity, bool isLastBand) {
		// Blending 60 percent toward the new speed damps single-frame spikes: last 2 and now 4
		// give 3.2.
		float transformedVelocity = Mathf.Lerp(lastVelocity, velocity, 0.6f);
		float bandValue = TUtilities.ValueInRangeTo01Clamped(velocityRange.x, velocityRange.y, transformedVelocity);
		if (moveAudioSource.enabled) {
			moveAudioSource.pitch = TUtilities.MapValue(bandValue, 0, 1,
			                                            pitchRange.x, pitchRange.y );
			if (bandValue >= 0.9f && !isLastBand) {
				// Above 0.9, bands other than the last fall steeply so the next band takes over:
				// bandValue 0.95 becomes 0.45, 1 becomes 0.
				bandValue -= (bandValue-0.9f) * 10;
			}
			// The volume mapping spans bandValue 0 to 0.2, so the sound ramps in over the first fifth
			// of the band.
			moveAudioSource.volume = TUtilities.MapValue(bandValue, 0, .2f, volumeRange.x, volumeRange.y );
		}
		// The stop sound plays at most once a second, when speed falls below a tenth of last
		// frame's, last frame's speed reached the band's low end, and the blended value is at
		// least 0.1 into the band. Example: last 2 and now 0.1 give a blended 0.86.
		if (Time.time > lastStopSound + 1f && velocity < lastVelocity * 0.1f && (lastVelocity >= velocityRange.x) && bandValue >= 0.1f)
		{
			UnfabricManager.PlayEvent(stopSoundEvent, gameObject);
			lastStopSound = Time.time;
		}
	}
}
