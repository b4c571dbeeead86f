/*
 * One subtitle text and the number of seconds it stays on screen before the next line.
 */
using UnityEngine;

[System.Serializable]
public class SubtitleLine {
  public string text = string.Empty;
  public float duration = 0;

  public SubtitleLine(string text, float duration) {
    this.text = text;
    this.duration = duration;
  }
}
