/*
 * Animates one letter button of a Puzzle. Push slides the button back along its forward axis while
 * its emission brightens, marks its EventPlay trigger as triggered, and reports Letter to
 * puzzleParent. Reset plays the same slide backwards and clears the trigger. Awake takes the
 * renderer and trigger from the children when they are unassigned, and records the rest position
 * that every slide is measured from.
 */
using UnityEngine;
using System.Collections;

public class PuzzleButton : MonoBehaviour {
	public float slideSpeed = 0.5f;
	public Color glowColor = new Color(0.25f, 0.25f, 0.25f);
	public Color darkColor = Color.black;
	public Puzzle puzzleParent;
	public char Letter;
	public EventPlay trigger;
	public Renderer itemRenderer;
	private float indendtDistance = 0.1f;
	private Vector3 startLocation;
	private Coroutine animationRoutine;
	private bool pushed;

	public void Selected(bool selected) {
		trigger.triggered = selected;
	}

	void Awake () {
		if (itemRenderer == null) {
			itemRenderer = GetComponentInChildren<Renderer>();
		}
		if (trigger == null) {
			trigger = GetComponentInChildren<EventPlay>();
		}
		// The keyword is enabled on the shared material, while AnimateValues writes _EmissionColor
		// to the renderer's own material instance.
		itemRenderer.sharedMaterial.EnableKeyword("_EMISSION");
		startLocation = transform.position;
	}

	/// <summary>
	/// A pushed button ignores further pushes until Reset; the pushed flag is set before the parent
	/// call, which may itself reset this button.
	/// </summary>
	public void Push() {
		if (pushed) return;
		AnimatePush(false);
		Selected(true);
		pushed = true;
		puzzleParent.ButtonPushed(Letter);
	}

	public void Reset() {
		if (!pushed) return;
		AnimatePush(true);
		Selected(false);
		pushed = false;
	}

	void AnimatePush(bool reverse) {
		// Stopping the running slide leaves only one coroutine moving the button. The new slide
		// begins at its own start value, not at the current position.
		if (animationRoutine != null) StopCoroutine(animationRoutine);
		Vector3 endLocation = startLocation + (transform.forward * -indendtDistance);
		animationRoutine = StartCoroutine(AnimationRoutine(startLocation, endLocation, slideSpeed, reverse));
	}

	IEnumerator AnimationRoutine(Vector3 start, Vector3 end, float time, bool reverse) {
		for(float duration = 0; duration < time; duration += Time.deltaTime) {
			// With slideSpeed 0.5, after 0.25 s t is 0.5. When reversed, t runs from 1 down to 0.
			float t = duration/time;
			if (reverse) {
				t = 1f - t;
			}
			AnimateValues(start, end, t);
			yield return new WaitForEndOfFrame();
		}
		// The loop can stop short of the final t, so the end pose is set exactly here.
		AnimateValues(start, end, reverse ? 0 : 1);
	}

	void AnimateValues(Vector3 start, Vector3 end, float t) {
		transform.position = Vector3.Lerp(start, end, t);
		// The colour is interpolated as Color32, so the emission uses 8-bit channels.
		Color c = Color32.Lerp(darkColor, glowColor, t);
		itemRenderer.material.SetColor("_EmissionColor", c);
	}

}
