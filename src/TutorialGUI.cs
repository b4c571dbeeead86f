/*
 * Shows input hints one at a time through a shared static queue: Activate enqueues a hint, which
 * waits to reach the front, slides its Image along x, stays until any listed button is held or
 * MaxOnScreenDuration passes, then slides back and leaves the queue. A hint whose input is already
 * held when its turn comes is skipped.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TutorialGUI : MonoBehaviour {

	public Image Image;
	public float SlideDuration = 1.0f;
	public float MaxOnScreenDuration = 10.0f;

	public PlayerInput.Buttons[] buttons;

	private bool animating = false;
	private Coroutine slideRoutine;
	private Coroutine mainRoutine;

	/// <summary>
	/// Shared by every hint, so only the one at index 0 is shown; a hint leaves it when disabled or
	/// destroyed.
	/// </summary>
	private static List<TutorialGUI> tutorialQueue = new List<TutorialGUI>();


	// Use this for initialization
	void Awake () {
		if(Image == null) {
			Image = GetComponent<Image>();
		}
		RectTransform trans = this.transform as RectTransform;
		// Starts every hint at x = 0, the position SlideIn(true) returns to.
		trans.anchoredPosition = new Vector3(0.0f, trans.anchoredPosition.y);
	}

	void OnDisable() {
		tutorialQueue.Remove(this);
	}

	public void Activate() {
		// Purges destroyed hints, which compare equal to null, so none can sit at index 0.
		tutorialQueue.RemoveAll((x) => {
			return x == null;
		});
		if (tutorialQueue.Contains(this)) {
			return;
		}

		if(mainRoutine != null) {
			StopCoroutine(mainRoutine);
		}
		mainRoutine = StartCoroutine(ActivateRoutine());
	}

	IEnumerator ActivateRoutine() {
		tutorialQueue.Add(this);

		while (tutorialQueue[0] != this) {
			yield return new WaitForEndOfFrame();
		}

		if (!InputFulfilled()) {

			SlideIn(false);
			while (animating) {
				yield return new WaitForEndOfFrame();
			}

			float onScreenStart = Time.time;
			// An empty buttons array is never fulfilled, so such a hint stays the full
			// MaxOnScreenDuration.
			while (!InputFulfilled() && Time.time < onScreenStart + MaxOnScreenDuration) {
				yield return new WaitForEndOfFrame();
			}

			SlideIn(true);
			while (animating) {
				yield return new WaitForEndOfFrame();
			}
		}

		mainRoutine = null;
		tutorialQueue.Remove(this);
	}

	void SlideIn(bool reverse) {
		if(slideRoutine != null) {
			StopCoroutine(slideRoutine);
		}
		slideRoutine = StartCoroutine(SlideInRoutine(SlideDuration, this.transform as RectTransform, reverse));
	}

	IEnumerator SlideInRoutine(float time, RectTransform trans, bool reverse) {
		animating = true;
		float width = trans.rect.width;
		float duration = 0;
		float target = reverse ?  0 : width;
		float start = reverse ? width : 0;

		// Width is re-read each frame so a resized rect is tracked; e.g. with SlideDuration 1 and
		// width 200, 0.25 s in gives x = 50, or 150 when reverse.
		while (duration < time) {
			width = trans.rect.width;
			target = reverse ?  0 : width;
			start = reverse ? width : 0;
			float t = duration / time;
			float val = Mathf.Lerp(start, target, t);

			Vector2 pos = trans.anchoredPosition;
			trans.anchoredPosition = new Vector3(val, pos.y);
			
			yield return new WaitForEndOfFrame();
			duration += Time.deltaTime;
		}

		// Snaps to the exact target, since the last lerp step stops short of t = 1.
		Vector2 position = trans.anchoredPosition;
		width = trans.rect.width;
		target = reverse ? 0 : width;
		trans.anchoredPosition = new Vector3(target, position.y);

		animating = false;
		slideRoutine = null;
	}

	bool InputFulfilled() {
		foreach (PlayerInput.Buttons button in buttons) {
			if (PlayerInput.GetButton(button)) {
				return true;
			}
		}
		return false;
	}

}
