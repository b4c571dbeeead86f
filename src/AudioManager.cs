using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Sets the volumes of the main mixer's groups and pauses game sound while a menu is open.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager instance;

	public static AudioManager Instance
	{
		get
		{
			// Found or created on first use, so callers in any Awake can rely on it.
			if (instance == null)
			{
				instance = FindObjectOfType<AudioManager>();
			}
			if (instance == null)
			{
				instance = new GameObject("Audio Manager").AddComponent<AudioManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Each type names a volume parameter exposed on the main mixer.
	/// </summary>
	public enum VolumeType
	{
		MasterVolume,
		AmbienceVolume,
		SFXVolume,
		DialogueVolume,
		MusicVolume,
		MenuSoundsVolume
	}

	public AudioMixer MainMixer;

	private readonly float[] volumes = { 1f, 1f, 1f, 1f, 1f, 1f };
	private readonly Coroutine[] fades = new Coroutine[6];

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Sets a volume from 0 to 1 at once, stopping any fade of that volume. The mixer takes
	/// decibels: 1 is 0 dB, 0.5 about -6 dB, and 0 is silent at -80 dB.
	/// </summary>
	public void SetVolume(VolumeType type, float volume)
	{
		StopFade(type);
		ApplyVolume(type, volume);
	}

	/// <summary>
	/// Moves a volume from its current value to target over the given seconds, a step each frame.
	/// Uses unscaled time, so it also runs while the game is paused.
	/// </summary>
	public void FadeVolumeTo(VolumeType type, float target, float seconds)
	{
		StopFade(type);
		fades[(int)type] = StartCoroutine(FadeVolume(type, target, seconds));
	}

	/// <summary>
	/// Pauses all game sound while a menu is open. Menu sources set ignoreListenerPause, so they
	/// keep playing.
	/// </summary>
	public void EnterExitMenu(bool enterMenu)
	{
		AudioListener.pause = enterMenu;
	}

	private IEnumerator FadeVolume(VolumeType type, float target, float seconds)
	{
		float start = volumes[(int)type];
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			ApplyVolume(type, Mathf.Lerp(start, target, elapsed / seconds));
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		ApplyVolume(type, target);
		fades[(int)type] = null;
	}

	private void StopFade(VolumeType type)
	{
		if (fades[(int)type] != null)
		{
			StopCoroutine(fades[(int)type]);
			fades[(int)type] = null;
		}
	}

	private void ApplyVolume(VolumeType type, float volume)
	{
		volumes[(int)type] = volume;
		// Without a mixer asset the value is only kept.
		if (MainMixer != null)
		{
			MainMixer.SetFloat(type.ToString(), volume > 0.0001f ? 20f * Mathf.Log10(volume) : -80f);
		}
	}
}
