/*
 * Pairs an audio clip name with the timed subtitle lines shown while that clip plays.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DialogueObject {

  public string soundClipName = string.Empty;
  public SubtitleLine[] subtitles = new SubtitleLine[0];

  public DialogueObject(string clipName, SubtitleLine[] subs) {
    this.soundClipName = clipName;
    this.subtitles = subs;
  }
}
