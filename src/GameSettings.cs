/*
 * Persists player options as JSON in the persistent data folder and exposes them through a lazily
 * loaded singleton. Property setters store the value and then push it to matching scene objects,
 * or raise a change event for the two language settings. LoadSettingsFromFile reads the file,
 * falls back to defaults when it is missing or unreadable, applies master volume and writes the
 * file back; SaveSettingsToFile serialises the current instance. No setter writes to disk, so
 * callers must save explicitly.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class GameSettings {
  public delegate void SubtitleChange(subtitleType language);
  public static event SubtitleChange OnSubtitleChange;
  public delegate void LanguageChange(audioType language);
  public static event LanguageChange OnSpokenChange;

  private static GameSettings _instance;
  /// <summary>
  /// Full path of the settings file inside Application.persistentDataPath.
  /// </summary>
  private static string DataPath {
    get { return Path.Combine(Application.persistentDataPath, "GameSettings.json"); }
  }

  /// <summary>
  /// First access loads or creates the settings, so reading any setting can touch the disk.
  /// </summary>
  public static GameSettings Instance {
    get {
      if (_instance == null) {
        LoadSettingsFromFile();
      }
      return _instance;
    }
  }

  public enum audioType {
    ENG,
    NOR
  }

  public enum subtitleType {
    ENG,
    NOR,
    DEU,
    ESP,
    FRA,
    RUS,
    ITA
  }

  // Container for settings

  [UnityEngine.SerializeField] private float cameraSensitivity = 1f;
  [UnityEngine.SerializeField] private float gameBrightness = 0.7f;
  [UnityEngine.SerializeField] private bool displaySubtitles = true;
  [UnityEngine.SerializeField] private bool invertCameraX = false;
  [UnityEngine.SerializeField] private bool invertCameraY = false;
  [UnityEngine.SerializeField] private float masterVolume = 1f;
  [UnityEngine.SerializeField] private audioType audioLanguage;
  [UnityEngine.SerializeField] private subtitleType subtitleLanguage;
  [UnityEngine.SerializeField] public bool hasEverSetBrightness = false;

  // Settings instance methods.

  public float CameraSensitivity {
    get { return cameraSensitivity; }
    set {
      // Clamped to 0..2 before it is stored, so 3 becomes 2, then copied to each CameraControl
      // found in the scene at that moment; objects created later are not updated by this setter.
      cameraSensitivity = Mathf.Clamp(value, 0, 2);
      foreach (CameraControl cc in UnityEngine.Object.FindObjectsOfType<CameraControl>()) {
        cc.inputSensitivity = cameraSensitivity;
      }
    }
  }

  public float GameBrightness {
    get { return gameBrightness; }
    set {
      gameBrightness = Mathf.Clamp01(value);
      foreach (BrightnessAdjustment ba in UnityEngine.Object.FindObjectsOfType<BrightnessAdjustment>()) {
        ba.CurrentBrightness = gameBrightness;
      }
    }
  }

  public bool DisplaySubtitles {
    get { return displaySubtitles; }
    set {
      // Only stored; SubtitleLocation reads it for each subtitle line, so a change shows from the
      // next line on.
      displaySubtitles = value;
    }
  }

  public bool InvertCameraX {
    get { return invertCameraX; }
    set {
      invertCameraX = value;
      foreach (CameraControl cc in UnityEngine.Object.FindObjectsOfType<CameraControl>()) {
        cc.invertXMovement = invertCameraX;
      }
    }
  }

  public bool InvertCameraY {
    get { return invertCameraY; }
    set {
      invertCameraY = value;
      foreach (CameraControl cc in UnityEngine.Object.FindObjectsOfType<CameraControl>()) {
        cc.invertYMovement = invertCameraY;
      }
    }
  }

  public float MasterVolume {
    get { return masterVolume; }
    set {
      // Stores the raw value but sets the listener volume to the clamped value squared: 0.5 gives
      // 0.25, and 1.4 gives 1.
      masterVolume = value;
      AudioListener.volume = Mathf.Clamp01(value) * Mathf.Clamp01(value);
    }
  }

  public audioType AudioLanguage {
    get { return this.audioLanguage; }
    set {
      // Raises OnSpokenChange on every assignment, even when the language is unchanged.
      this.audioLanguage = value;
      if (OnSpokenChange != null) {
        OnSpokenChange(this.AudioLanguage);
      }
    }
  }

  public subtitleType SubtitleLanguage {
    get { return this.subtitleLanguage; }
    set {
      // PlayDialogue also compares against this value on each call and reloads subtitles when it
      // differs.
      this.subtitleLanguage = value;
      if (OnSubtitleChange != null) {
        OnSubtitleChange(this.SubtitleLanguage);
      }
    }
  }

  /// <summary>
  /// Returns the enum member's name, for example "NOR".
  /// </summary>
  public string AudioString() {
    return Enum.GetName(typeof(audioType), this.audioLanguage);
  }

  public string SubtitleString() {
    return Enum.GetName(typeof(subtitleType), this.subtitleLanguage);
  }

  /// <summary>
  /// Assigns each value to itself to rerun the setters, pushing stored values onto objects in the
  /// current scene; the language settings are not reassigned, so no language events fire.
  /// </summary>
  public void ApplyAllSettingsInScene() {
    this.CameraSensitivity = this.CameraSensitivity;
    this.GameBrightness = this.GameBrightness;
    this.DisplaySubtitles = this.DisplaySubtitles;
    this.InvertCameraX = this.InvertCameraX;
    this.InvertCameraY = this.InvertCameraY;
    this.MasterVolume = this.MasterVolume;
  }

  // Utilities for saving/loading to disk, etc.

  public static void LoadSettingsFromFile() {
    // Any exception from reading or parsing leaves default settings instead of stopping startup.
    try {
      if (System.IO.File.Exists(DataPath)) {
        // exists, read data
        string dataAsJson;
        using (StreamReader reader = System.IO.File.OpenText(DataPath)) {
          dataAsJson = reader.ReadToEnd();
        }
        _instance = UnityEngine.JsonUtility.FromJson<GameSettings>(dataAsJson);
      } else {
        // create new
        _instance = new GameSettings();
        SaveSettingsToFile();
      }
      UnityEngine.Debug.Log("Read settings file from: " + DataPath);
    } catch {
      _instance = new GameSettings();
      UnityEngine.Debug.LogError("Error reading or creating settings file. Starting game with default settings.");
    }

    // Guard so the code below and every caller of Instance always get an object.
    if (_instance == null) {
      _instance = new GameSettings();
    }
    // The self-assignment runs the setter so AudioListener picks up the saved volume.
    _instance.MasterVolume = _instance.MasterVolume;
    // Rewrites the file after every load; _instance is set by now, so SaveSettingsToFile does not
    // call back into loading.
    SaveSettingsToFile();
  }

  public static void SaveSettingsToFile() {
    // Loading ends by saving, so on this path the file is written once inside the load and again
    // below.
    if (_instance == null) {
      LoadSettingsFromFile();
    }

    try {
      string dataAsJson = UnityEngine.JsonUtility.ToJson(_instance);
      using (StreamWriter writer = System.IO.File.CreateText(DataPath)) {
        writer.Write(dataAsJson);
      }
      UnityEngine.Debug.Log("Wrote settings file to: " + DataPath);
    } catch {
      UnityEngine.Debug.LogError("Error writing settings file. Settings not saved.");
    }
  }
}
