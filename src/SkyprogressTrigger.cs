/*
 * Starts a one-time sky progress fade to fadeTo over fadeTime the first time a collider on the
 * player layer enters this trigger.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SkyprogressTrigger : MonoBehaviour
{
	[Range(0,1)]
	public float fadeTo = 1;
	public float fadeTime = 10;

	private bool activated;

	void Awake()
	{
	}

	void OnTriggerEnter( Collider col )
	{
		if( activated == false && col.gameObject.layer == LayersAndTags.Player_Layer )
		{
			activated = true;
			Skydome.FadeSkyProgress( fadeTo, fadeTime );
		}
	}
}
