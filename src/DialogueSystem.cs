/*
 * Plays voiced dialogue clips by name from one scene-wide component. It looks up each clip's
 * subtitles in a JSON database, sends audio through a shared AudioSource via UnfabricManager,
 * starts lip sync and hands subtitles to a pool of SubtitleLocation slots. PlayDialogue either
 * starts a PlayRequest at once or queues it, and Update starts a queued request only while
 * currentlyPlaying is empty. The PlayProcess coroutine configures the source, waits for the audio,
 * frees and re-stacks subtitle slots, manages the shared TapeLoop event and then fires the
 * request's callback. Language settings choose the resource folders, and the subtitle database is
 * reloaded whenever the subtitle language has changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RogoDigital.Lipsync;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogueSystem : MonoBehaviour {
  /// <summary>
  /// Callback that PlayProcess runs once a request has finished and has already left
  /// currentlyPlaying.
  /// </summary>
  public delegate void DialogueFinished();

  /// <summary>
  /// Set by Awake, so the last DialogueSystem to wake is the one that all static calls use.
  /// </summary>
  private static DialogueSystem instance;
  /// <summary>
  /// One source shared by every request; PlayProcess rewrites its volume, spatial blend and mixer
  /// each time a clip starts.
  /// </summary>
  private AudioSource dialogueAudioSource;

  [Header("Only visible for debugging")]
  public DialogueDatabase database = new DialogueDatabase();
  public AudioMixerGroup liveDialogueMixer;
  public List<SubtitleLocation> SubtitleLocations = new List<SubtitleLocation>();
  public AudioMixerGroup tapeDialogueMixer;
  /// <summary>
  /// Requests waiting for currentlyPlaying to empty; Update starts them in arrival order, one at a
  /// time.
  /// </summary>
  public Queue<PlayRequest> playQueue = new Queue<PlayRequest>();
  /// <summary>
  /// Requests whose PlayProcess is running; only PlayProcess removes an entry, when its clip ends.
  /// </summary>
  public List<PlayRequest> currentlyPlaying = new List<PlayRequest>();
  /// <summary>
  /// When true, LoadSubtitleFile also writes a skeleton subtitle file covering clips that have no
  /// database entry.
  /// </summary>
  public bool debugFileIO = true;
  /// <summary>
  /// Subtitle language the database was last loaded for; PlayDialogue compares it with the current
  /// setting to trigger a reload.
  /// </summary>
  private GameSettings.subtitleType lastSubLang;
  /// <summary>
  /// Names of clips already requested through the tape loop; PlayDialogue refuses a tape-loop
  /// request for any name in here, and nothing in this class removes entries.
  /// </summary>
  public static List<string> TapeGraveyard = new List<string>();

  public static DialogueSystem Instance {
    get { return instance; }
  }

  /// <summary>
  /// Folder prefix for voice clips, also scanned for the skeleton file; values outside the listed
  /// cases fall back to English.
  /// </summary>
  public static string audioFolderPath {
    get {
      switch (GameSettings.Instance.AudioLanguage) {
        case GameSettings.audioType.ENG:
          return "Dialogue/ENG/";
        case GameSettings.audioType.NOR:
          return "Dialogue/NOR/";
        default:
          return "Dialogue/ENG/";
      }
    }
  }

  /// <summary>
  /// Chosen by subtitle language, independent of the spoken language; unlike the other folder paths
  /// it has no trailing slash, so LoadSubtitleFile's resource path for English is
  /// Subtitles/ENGSubtitleFile.
  /// </summary>
  public static string subtitleFolderPath {
    get {
      switch (GameSettings.Instance.SubtitleLanguage) {
        case GameSettings.subtitleType.ENG:
          return "Subtitles/ENG";
        case GameSettings.subtitleType.NOR:
          return "Subtitles/NOR";
        case GameSettings.subtitleType.DEU:
          return "Subtitles/DEU";
        case GameSettings.subtitleType.ESP:
          return "Subtitles/ESP";
        case GameSettings.subtitleType.FRA:
          return "Subtitles/FRA";
        case GameSettings.subtitleType.RUS:
          return "Subtitles/RUS";
        case GameSettings.subtitleType.ITA:
          return "Subtitles/ITA";

        default:
          return "Subtitles/ENG";
      }
    }
  }

  /// <summary>
  /// Follows the spoken language, like the audio folder, so mouth movement matches the voice rather
  /// than the subtitles.
  /// </summary>
  public static string lipsyncFolderPath {
    get {
      switch (GameSettings.Instance.AudioLanguage) {
        case GameSettings.audioType.ENG:
          return "LipSync/ENG/";
        case GameSettings.audioType.NOR:
          return "LipSync/NOR/";
        default:
          return "LipSync/ENG/";
      }
    }
  }

  /// <summary>
  /// Returns the PlayRequest so callers can poll its started and finished flags, or null when no
  /// system exists or a tape-loop name was already used; volume is clamped to 0..1, so 1.5 becomes
  /// 1.
  /// </summary>
  public static PlayRequest PlayDialogue(string dialogueName, bool waitInQueue = false, bool useTapeLoop = false, GameObject location = null, DialogueFinished callback = null, float volume = 1f) {
    if (instance == null) {
      Debug.LogError("No DialogueSystem in scene: " + SceneManager.GetActiveScene().name);
      return null;
    }

    // Prevent loop from triggering the same tape twice in a row by chance
    if (useTapeLoop) {
      if (TapeGraveyard.Contains(dialogueName)) {
        return null;
      }
      // Recorded before playback is even queued, so a second tape-loop request for this name is
      // refused while the first is still waiting.
      TapeGraveyard.Add(dialogueName);
    }

    // Hot reload subtitles if the subtitle language changed
    if (instance.lastSubLang != GameSettings.Instance.SubtitleLanguage) {
      // Runs before the lookup below so the request gets subtitles in the current language.
      instance.LoadSubtitleFile();
    }

    DialogueObject dialogue = instance.database.allDialogueObjects.Find(x => x.soundClipName == dialogueName);
    // Unknown clip names still play: the fallback entry has null subtitles, which DisplaySubtitles
    // treats as nothing to show.
    if (dialogue == null) {
      dialogue = new DialogueObject(dialogueName, null);
    }
    PlayRequest request = new PlayRequest();
    request.timeRequested = Time.time;
    request.dialogue = dialogue;
    request.useTapeLoop = useTapeLoop;
    request.location = location;
    // Combining with a null callback leaves the field null, and PlayProcess checks for null before
    // invoking it.
    request.callback += callback;
    request.volume = Mathf.Clamp01(volume);

    // Queued requests wait until nothing is playing; immediate ones start alongside any clip
    // already running and configure the same AudioSource.
    if (waitInQueue) {
      instance.playQueue.Enqueue(request);
    } else {
      instance.currentlyPlaying.Add(request);
      instance.StartCoroutine(instance.PlayProcess(request));
    }
    return request;
  }

  /// <summary>
  /// Stops running clips by kind and optionally empties the queue; stopped requests stay in
  /// currentlyPlaying, since only PlayProcess removes them.
  /// </summary>
  public static void AbortDialogue(bool abortTapeDialogue = true, bool abortIngameDialogue = true, bool abortQueue = true) {
    if (instance == null) {
      Debug.LogError("No DialogueSystem in scene: " + SceneManager.GetActiveScene().name);
      return;
    }

    if (abortQueue) {
      instance.playQueue.Clear();
    }

    if (abortTapeDialogue) {
      // Stops the shared background loop even if no tape request is in the list.
      UnfabricManager.StopEvent("TapeLoop");
    }

    for (int i = 0; i < instance.currentlyPlaying.Count; i++) {
      // Example: abortTapeDialogue false and abortIngameDialogue true stops only requests whose
      // useTapeLoop is false.
      bool shouldStop = (abortTapeDialogue && instance.currentlyPlaying[i].useTapeLoop);
      shouldStop = shouldStop || (abortIngameDialogue && !instance.currentlyPlaying[i].useTapeLoop);

      if (shouldStop) {
        UnfabricManager.StopEvent(instance.currentlyPlaying[i].dialogue.soundClipName);
      }
    }

    // All subtitle slots are cleared whatever the flags are.
    foreach (SubtitleLocation subLoc in DialogueSystem.Instance.SubtitleLocations) {
      subLoc.Abort();
    }
  }

  /// <summary>
  /// Registers the singleton, builds the shared AudioSource with defaults that PlayProcess later
  /// adjusts per request, and loads subtitles for the current language.
  /// </summary>
  private void Awake() {
    instance = this;

    dialogueAudioSource = gameObject.AddComponent<AudioSource>();
    dialogueAudioSource.outputAudioMixerGroup = liveDialogueMixer;
    dialogueAudioSource.priority = 1;
    dialogueAudioSource.playOnAwake = false;
    dialogueAudioSource.volume = 1;
    dialogueAudioSource.spread = 60;
    dialogueAudioSource.dopplerLevel = 0;
    dialogueAudioSource.loop = false;
    dialogueAudioSource.rolloffMode = AudioRolloffMode.Logarithmic; // Setting this to linear and playing with Min/Max/Mnax/Spread dist could be interesting, but has too many runtime variables
    dialogueAudioSource.minDistance = 6;
    dialogueAudioSource.maxDistance = 200;
    dialogueAudioSource.spatialBlend = 0;
    dialogueAudioSource.bypassReverbZones = true;

    // Reading GameSettings.Instance here loads the settings file if it has not been loaded yet.
    LoadSubtitleFile();
  }

  private void Update() {
    // Checked every frame, so a queued request starts on the first frame after currentlyPlaying
    // empties.
    if (playQueue.Count > 0 && currentlyPlaying.Count <= 0) // Cannot play more than one at a time
    {
      PlayNextInQueue();
    }
  }

  /// <summary>
  /// Adds the request to currentlyPlaying before starting it, so the next Update does not dequeue
  /// another.
  /// </summary>
  private void PlayNextInQueue() {
    if (playQueue.Count <= 0) {
      return;
    }

    PlayRequest request = playQueue.Dequeue();
    currentlyPlaying.Add(request);
    StartCoroutine(PlayProcess(request));
  }

  /// <summary>
  /// Runs one request end to end; the order matters because removing it from currentlyPlaying lets
  /// Update start the next queued request, and the tape-loop check that follows reads the queue's
  /// head.
  /// </summary>
  private IEnumerator PlayProcess(PlayRequest request) {
    request.started = true;
    request.timeStarted = Time.time;

    dialogueAudioSource.volume = request.volume;

    // Spatial Blend
    if (request.location == null || request.useTapeLoop) {
      dialogueAudioSource.spatialBlend = 0;
    } else {
      dialogueAudioSource.spatialBlend = 1;
    }

    // Mixer Snapshots
    if (request.useTapeLoop) {
      dialogueAudioSource.outputAudioMixerGroup = tapeDialogueMixer;
      dialogueAudioSource.bypassReverbZones = true;
    } else {
      dialogueAudioSource.outputAudioMixerGroup = liveDialogueMixer;
      dialogueAudioSource.bypassReverbZones = false;
    }

    // Handle lip sync. 
    if (request.location != null) {
      // Loaded by clip name from the spoken-language folder; if the data or the speaker's LipSync
      // is missing, lip sync is skipped.
      LipSyncData lipSyncData = Resources.Load<LipSyncData>(lipsyncFolderPath + request.dialogue.soundClipName);
      LipSync lipSync = request.location.GetComponentInChildren<LipSync>();

      if (lipSync != null && lipSyncData != null) {
        lipSync.Play(lipSyncData);
      }
    }

    // Should always display subtitles for certain dialogue
    bool forceSubtitles = request.dialogue.soundClipName.Contains("hati")
      ? !(request.dialogue.soundClipName.Contains("030") || request.dialogue.soundClipName.Contains("031") || request.dialogue.soundClipName.Contains("032") || request.dialogue.soundClipName.Contains("033") || request.dialogue.soundClipName.Contains("034"))
      : request.dialogue.soundClipName.Contains("skoll");

    // Play audio
    UnfabricPlayProcess playProcess = UnfabricManager.PlayResource(audioFolderPath + request.dialogue.soundClipName, dialogueAudioSource, request.location);
    // Subtitles start together with the audio. forceSubtitles, worked out above, shows text even
    // with subtitles off: a name containing the first substring is forced unless it also contains
    // 030 to 034, and any other name only if it contains the second substring. The slot returned
    // is null when nothing can be shown.
    SubtitleLocation subtitleLoc = DisplaySubtitles(request.dialogue.subtitles, forceSubtitles);

    // Start an audio loop if there isn't one already (we're not using the logic for dealing with invalid looping, as tape loops have no other branches.)
    if (request.useTapeLoop && !UnfabricManager.IsEventActive("TapeLoop")) {
      UnfabricManager.PlayEvent("TapeLoop");
    }

    // Await completion of the audio clip
    if (playProcess != null) {
      // A null play process means there is nothing to wait for, so the request finishes without
      // yielding.
      while (playProcess.active) {
        yield return new WaitForEndOfFrame();
      }
    }

    // Abort the subtitles being displayed at the same time as we're finished with this clip in case it/they end slightly off schedule
    if (subtitleLoc != null && subtitleLoc.InUse) {
      // Abort if more than 90% of duration complete
      if (subtitleLoc.Progress > 0.9f) {
        // Only nearly finished subtitles are cut; for example, 3 s into a 4 s set gives 0.75, and
        // that set stays on screen.
        subtitleLoc.Abort();
      }
    }

    // positions update from other subtitles' alpha changes -> if this exit is triggered early
    ReorderSubtitleLocations();

    // From here Update may start the next queued request on a later frame.
    currentlyPlaying.Remove(request);

    // Unless one of the next (if any) in the queue is also a tapeloop, stop the tapeloops and play the non-tape ones (assuming this one was a tapeloop so it wouldn't trigger a stop)
    if (request.useTapeLoop && (playQueue.Count <= 0 || playQueue.Peek().useTapeLoop == false)) {
      if (currentlyPlaying.Find(x => x.useTapeLoop == true) == null) {
        UnfabricManager.StopEvent("TapeLoop");
      }
    }

    // Flags and timestamps are set before the callback runs, so the callback already sees the
    // request as finished.
    request.finished = true;
    request.timeFinished = Time.time;
    if (request.callback != null) {
      request.callback();
    }
    yield break; // Stop coroutine
  }

  /// <summary>
  /// Takes the first slot that is free or past 90% of its duration and clears it first, because
  /// SubtitleLocation.Display ignores slots still in use. Returns null when there are no slots, the
  /// lines are null, or every slot is busy and under 90%.
  /// </summary>
  public SubtitleLocation DisplaySubtitles(SubtitleLine[] subtitles, bool forceSubtitles) {
    if (SubtitleLocations == null || SubtitleLocations.Count == 0 || subtitles == null) {
      return null;
    }

    // Find a slot to use
    SubtitleLocation playFrom = null;
    foreach (SubtitleLocation sLoc in SubtitleLocations) {
      if (!sLoc.InUse || sLoc.Progress > 0.9f) {
        sLoc.Abort();
        playFrom = sLoc;
        break;
      }
    }

    // Play them
    if (playFrom != null) {
      playFrom.Display(subtitles, forceSubtitles);
    } else {
      Debug.LogError("Trying to display more subtitles than there is room for.");
    }

    return playFrom;
  }

  /// <summary>
  /// Called whenever a clip or a subtitle set ends; it moves active slots to the lowest indices,
  /// then positions each slot by its index.
  /// </summary>
  public void ReorderSubtitleLocations() {
    // Reorder the locations array so that unused locations are at the top, then active ones below. (Maintains order of the active ones.)
    for (int i = 0; i < SubtitleLocations.Count - 1; i++) {
      // Swaps a free slot with the next active one after it. Example: free, A, B becomes A, free,
      // B and then A, B, free.
      if (SubtitleLocations[i].InUse == false) {
        for (int j = i + 1; j < SubtitleLocations.Count; j++) {
          if (SubtitleLocations[j].InUse == true) {
            SubtitleLocation temp = SubtitleLocations[i];
            SubtitleLocations[i] = SubtitleLocations[j];
            SubtitleLocations[j] = temp;
            break;
          }
        }
      }
    }

    for (int i = 0; i < SubtitleLocations.Count; i++) {
      float oldHeight = SubtitleLocations[i].rectTransform.anchoredPosition.y;
      float newHeight = GetSubtitleHeight(i);

      // Slots that drop by more than 5 units glide down over one second, while rises and small
      // changes snap. Example: index 0 moving from 150 to 50 animates, and index 2 moving from 100
      // to 150 snaps.
      if (newHeight < oldHeight - 5f) {
        StartCoroutine(MoveSubtitleCoroutine(SubtitleLocations[i], i));
      } else {
        SubtitleLocations[i].rectTransform.anchoredPosition = new Vector3(0, GetSubtitleHeight(i), 0);
      }
    }
  }

  /// <summary>
  /// Eases a slot from its current height to its index's height over one second of Time.time,
  /// recomputing the target each frame and setting it exactly at the end; it makes no progress
  /// while timeScale is 0.
  /// </summary>
  private IEnumerator MoveSubtitleCoroutine(SubtitleLocation location, int index) {
    float startTime = Time.time;
    float originalHeight = location.rectTransform.anchoredPosition.y;

    while (Time.time < startTime + 1f) {
      float progress = Mathf.Clamp01(Time.time - startTime);

      Vector3 oldLocation = new Vector3(location.rectTransform.anchoredPosition.x, originalHeight, 0);
      Vector3 newLocation = new Vector3(location.rectTransform.anchoredPosition.x, GetSubtitleHeight(index), 0);

      location.rectTransform.anchoredPosition = Vector3.Lerp(oldLocation, newLocation, progress);
      yield return new WaitForEndOfFrame();
    }

    location.rectTransform.anchoredPosition = new Vector3(location.rectTransform.anchoredPosition.x, GetSubtitleHeight(index), 0);

    yield break;
  }

  /// <summary>
  /// Index 0 sits at y=50, index 1 at 100 and index 2 at 150.
  /// </summary>
  private float GetSubtitleHeight(int index) {
    return 50 * (index + 1);
  }

  /// <summary>
  /// Replaces the whole database with the current language's JSON, so entries are never merged
  /// across languages; with no file found and debugFileIO off, the database stays empty and every
  /// clip plays without subtitles.
  /// </summary>
  private void LoadSubtitleFile() {
    database = new DialogueDatabase();
    TextAsset jsonFile = Resources.Load<TextAsset>(subtitleFolderPath + "SubtitleFile");

    if (jsonFile != null) {
      JsonUtility.FromJsonOverwrite(jsonFile.text, database);
    }

    // Recorded even when no file was found, so PlayDialogue does not retry until the language
    // changes again.
    lastSubLang = GameSettings.Instance.SubtitleLanguage;

    // Write skeleton subtitle file if a dialogue is missing.
    if (debugFileIO) {
      // Set max lenght of subtitle lines and write skeleton file.
      float maxLineLenght = 5;

      // Each clip in the spoken-language folder that the loaded file lacks gets an entry; these
      // entries also stay in the live database, so such clips show the placeholder lines.
      AudioClip[] allClipFiles = Resources.LoadAll<AudioClip>(audioFolderPath);
      for (int i = 0; i < allClipFiles.Length; i++) {
        int index = i;
        if (database.allDialogueObjects.Find(x => x.soundClipName == allClipFiles[index].name) == null) {
          // Splits the clip into 5-second lines: a 12.3 s clip gives (int)(12.3/5)+1 = 3 lines
          // lasting 5, 5 and 2.3 s, and a 10 s clip also gives 3, the last lasting 0 s.
          SubtitleLine[] sub = new SubtitleLine[(int)(allClipFiles[i].length / maxLineLenght) + 1];

          for (int k = 0; k < sub.Length; k++) {
            sub[k] = new SubtitleLine("______INSERT_TEXT_" + k + "______", (k != sub.Length - 1) ? maxLineLenght : allClipFiles[i].length % maxLineLenght);
          }
          database.allDialogueObjects.Add(new DialogueObject(allClipFiles[i].name, sub));
        }
      }
      string json = JsonUtility.ToJson(database, true);
      // Written to a separate TMP file under the project's data path, not to the resource loaded
      // above.
      File.WriteAllText(Application.dataPath + "/Audio/Resources/Subtitles/TMPSubtitleFile.txt", json);
    }
  }

  /// <summary>
  /// Tracks one playback; the times are Time.time seconds, and started and finished are set only by
  /// PlayProcess so callers can poll them.
  /// </summary>
  [Serializable]
  public class PlayRequest {
    public DialogueObject dialogue;
    public bool useTapeLoop;
    public GameObject location;
    public DialogueFinished callback;
    public float timeRequested;
    public bool started;
    public float timeStarted;
    public bool finished;
    public float timeFinished;
    public float volume = 1f;
  }
}
