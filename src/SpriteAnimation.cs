/*
 * Plays a sprite sequence on a UI Image as a coroutine, optionally looping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class SpriteAnimation : MonoBehaviour {

    public Image source;
    public Sprite[] sprites;

    public float AnimationSpeed;

    public bool PlayOnAwake;
    public bool Loop;

    Coroutine routine;
	void Awake () {
        if(PlayOnAwake)
        {
            Play();
        }
	}

    public void Play()
    {
        Stop();

        routine = StartCoroutine(PlayRoutine());
    }

    public void Stop()
    {
        if(routine != null)
        {
            StopCoroutine(routine);
        }
    }

    IEnumerator PlayRoutine()
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            source.sprite = sprites[i];
            // Each sprite lasts AnimationSpeed divided by the sprite count, so one pass takes
            // AnimationSpeed seconds. For example, 2 seconds over 8 sprites gives 0.25 seconds per
            // sprite.
            yield return new WaitForSeconds(AnimationSpeed / sprites.Length);
        }

        if(Loop)
        {
            // The restarted coroutine is stored so Stop can still reach it.
            routine = StartCoroutine(PlayRoutine());
        }
    }
}
