/*
 * Fades music in or out as the player leaves this trigger volume. Leaving on the forward side
 * fades the source up to maxVolume, only once unless the source loops; leaving on the back side
 * fades a looping source to zero. Each new fade stops the running one, so only one fade drives the
 * volume at a time.
 */
using UnityEngine;
using System.Collections;

public class MusicTrigger : MonoBehaviour
{
	public AudioSource audioSource;
	public float maxVolume = 1;
	public float fadeTime = 5;

	private Coroutine fadeCoroutine;
	private bool triggeredEver;
	
	void Awake()
	{
		gameObject.layer = LayersAndTags.EventLayer_Layer;
		// Sources that play on awake start at full volume; others start silent and wait for a fade
		// in.
		audioSource.volume = (audioSource.playOnAwake ) ? maxVolume : 0;
		// The lower bound keeps FadeVolume from dividing by zero.
		fadeTime = Mathf.Clamp( fadeTime, 0.01f, float.PositiveInfinity );
	}

	void OnTriggerExit( Collider col )
	{
		if( col.transform.tag == "Player" )
		{
			var leftForward = Vector3.Dot( col.transform.position - transform.position, transform.forward ) >= 0;
			if( leftForward )
			{
				if( audioSource.loop || !triggeredEver )
				{
					if( fadeCoroutine != null )
					{
						StopCoroutine( fadeCoroutine );
					}
					
					fadeCoroutine = StartCoroutine( FadeVolume( maxVolume ) );
					triggeredEver = true;
				}
			}
			if( !leftForward && audioSource.loop )
			{
				if( fadeCoroutine != null )
				{
					StopCoroutine( fadeCoroutine );
				}
				
				fadeCoroutine = StartCoroutine( FadeVolume( 0 ) );
			}

		}
	}



	IEnumerator FadeVolume(float toVolume )
	{
		float startTime = Time.time;
		float startVolume = audioSource.volume;

		// A source still playing (mid fade-out, or playing on awake) fades back in from where it is.
		if( toVolume > 0 && !audioSource.isPlaying )
		{
			audioSource.Play();
		}

		do
		{
			// Example: with fadeTime 5, two seconds into a fade from 0 to 1, progress is 0.4 and
			// the volume is 0.4.
			float progress = Mathf.Clamp01( (Time.time - startTime) / fadeTime );

			audioSource.volume = Mathf.Lerp( startVolume, toVolume, progress );					

			if( progress >= 1.0f )
			{
				break;
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
		}
		while( true);

		// Only a completed fade to zero stops playback; a fade cancelled partway leaves the source
		// playing.
		if( toVolume == 0 )
		{
			audioSource.Stop();
		}

		yield break;
	}
}
