/*
 * A UI Text that shows one set of timed subtitle lines at a time. DialogueSystem picks a free
 * slot, calls Display, and reads InUse and Progress to decide when a slot can be reused or cut
 * short. The display coroutine steps through the lines, clears the text at the end and asks
 * DialogueSystem to restack the slots; Abort stops it early without restacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubtitleLocation : Text {
  private float startTime = 0;
  private float totalDuration = 0;
  private Coroutine coroutine;

  public bool InUse { get; private set; } = false;

  public float Progress {
    get {
      // Fraction of the summed duration that has elapsed, clamped to 0..1: 3 s into lines
      // totalling 4 s gives 0.75, and the 0.01 floor keeps a set with zero total duration from
      // dividing by zero.
      return Mathf.Clamp01((Time.time - startTime) / Mathf.Max(0.01f, totalDuration));
    }
  }

  public void Display(SubtitleLine[] newLines, bool forceSubtitles) {
    // Ignored while busy, so callers must Abort first, as DialogueSystem.DisplaySubtitles does.
    if (InUse) {
      return;
    }

    coroutine = StartCoroutine(DisplayCoroutine(newLines, forceSubtitles));
  }

  private IEnumerator DisplayCoroutine(SubtitleLine[] newLines, bool forceSubtitles) {
    enabled = true;
    InUse = true;
    startTime = Time.time;
    totalDuration = 0;
    foreach (SubtitleLine newLine in newLines) {
      totalDuration += newLine.duration;
    }

    foreach (SubtitleLine piece in newLines) {
      // Checked for each line, so toggling subtitles takes effect from the next line; hidden lines
      // still take their full time.
      if (GameSettings.Instance.DisplaySubtitles || forceSubtitles) {
        this.text = piece.text;
      } else {
        this.text = string.Empty;
      }
      // Uses scaled time, so lines stay on screen while the game is paused.
      yield return new WaitForSeconds(piece.duration);
    }

    this.text = string.Empty;
    InUse = false;
    enabled = false;

    if (DialogueSystem.Instance != null)
      DialogueSystem.Instance.ReorderSubtitleLocations();
  }

  /// <summary>
  /// Clears the slot at once; unlike normal completion it does not restack, leaving that to the
  /// caller.
  /// </summary>
  public void Abort() {
    if (coroutine != null) {
      StopCoroutine(coroutine);
    }
    this.text = string.Empty;

    InUse = false;
    enabled = false;
  }
}
