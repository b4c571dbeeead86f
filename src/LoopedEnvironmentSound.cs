/*
 * Turns this object's looped audio sources on and off by camera distance, so sources out of
 * hearing range do not play. RegisterAudioSources runs on enable and can be called by other
 * components; it collects every AudioSource on the object, stops and disables them, and sets their
 * priority from soundPriority. Update then checks about twice a second and starts or stops each
 * source as the main camera crosses its maxDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoopedEnvironmentSound : MonoBehaviour {
	
	public SoundPriority soundPriority = SoundPriority.Low;
	public List<AudioSource> loopedSources = new List<AudioSource>();
	float checkInterval = 0.5f; // check twice a second if we need to mute things

	float lastCheck = 0;
	
	public enum SoundPriority
	{
		Lowest,
		Low,
		Medium,
		High,
		Highest
	}

	void OnEnable() {
		RegisterAudioSources();

	}
		
	void Update () {
		if (Time.time < lastCheck + checkInterval) {
			return;
		}
		lastCheck = Time.time;


		Vector3 camPos = Camera.main.transform.position;

		for (int sourceIndex = 0; sourceIndex < loopedSources.Count; sourceIndex++) {
			// Distance is measured to this object's position and compared with each source's own
			// maxDistance; the 0.5 margin on squared distances keeps a source from toggling while
			// the camera hovers at the edge.
			var sqrDist = (camPos - this.transform.position).sqrMagnitude;
			var sqrMaxDistance = loopedSources[sourceIndex].maxDistance * loopedSources[sourceIndex].maxDistance;
			if (loopedSources[sourceIndex].enabled) {
				if (sqrDist > sqrMaxDistance + 0.5f) {
					StopAudio(loopedSources[sourceIndex]);
				}
			} else {
				if (sqrDist < sqrMaxDistance - 0.5f) {
					StartAudio(loopedSources[sourceIndex]);
				}
			}
		}
	}
	
	public void StartAudio(AudioSource loopedSource) {
		loopedSource.enabled = true;
		loopedSource.Play();
		if (loopedSource.clip != null)
			loopedSource.time = Random.Range(0, loopedSource.clip.length);
	}
	
	public void StopAudio(AudioSource loopedSource) {
		loopedSource.Stop();
		loopedSource.enabled = false;
	}

	public void RegisterAudioSources() {
		// Putting lastCheck up to a second ahead delays the first check by 0.5 to 1.5 seconds and
		// spreads different objects' checks across frames.
		lastCheck = Time.time + Random.Range(0,1f);
		loopedSources.Clear();
		loopedSources.AddRange(gameObject.GetComponents<AudioSource>());
		for (int sourceIndex = 0; sourceIndex < loopedSources.Count; sourceIndex++) {
			StopAudio(loopedSources[sourceIndex]);
			// In Unity a lower priority number means more important, so Highest gets 3 and Lowest
			// gets 256.
			switch (soundPriority) {
			case SoundPriority.Lowest:
				loopedSources[sourceIndex].priority = 256;
				break;
			case SoundPriority.Low:
				loopedSources[sourceIndex].priority = 200;
				break;
			case SoundPriority.Medium:
				loopedSources[sourceIndex].priority = 128;
				break;
			case SoundPriority.High:
				loopedSources[sourceIndex].priority = 100;
				break;
			case SoundPriority.Highest:
				loopedSources[sourceIndex].priority = 3;
				break;
			default:
				loopedSources[sourceIndex].priority = 200;
				break;
			}
		}
	}
}
