/*
 * Runs a gameplay scene: it owns the checkpoint list, turns the static CurrentProgress ID into a
 * spawn point and a save entry, and routes every scene change. Checkpoint IDs pack a scene number
 * and a slot as scene * 10 + slot, and CheckpointIndex, SceneIndex and SplashSceneIndex split them
 * back out. Awake must run before Start: Awake numbers the checkpoints, fixes CurrentProgress and
 * saves it, and Start then spawns the player there and fades picture and sound in. Death, the
 * debug keys and LoadNextLevel all end in LoadCheckPoint, whose scene load runs this cycle again
 * in the new scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * Main handler for gameplay session
 */

public class SceneHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null between one scene's handler going away
    /// and the next one waking.
    /// </summary>
    public static SceneHandler Instance;
    /// <summary>
    /// Static so it survives scene loads; holds a full checkpoint ID, e.g. 53 for slot 3 of scene
    /// 5.
    /// </summary>
    public static int CurrentProgress;
    /// <summary>
    /// Slot digit of an ID, e.g. 53 gives 3.
    /// </summary>
    public static int CheckpointIndex(int id) { return id % 10; }
    /// <summary>
    /// Tens part plus the game offset, kept inside the build list: ID 53 gives build index 7 if
    /// that many scenes exist, otherwise the last scene.
    /// </summary>
    public static int SceneIndex(int id) { return Mathf.Clamp((id / 10) + _gameIndexOffset, 0, SceneManager.sceneCountInBuildSettings - 1); }
    /// <summary>
    /// Same split as SceneIndex but ten build slots further on, so ID 53 maps to build index 17,
    /// clamped to the last scene.
    /// </summary>
    public static int SplashSceneIndex(int id) { return Mathf.Clamp((id / 10) + _splashIndexOffset, 0, SceneManager.sceneCountInBuildSettings - 1); }

    /// <summary>
    /// If left empty in the inspector, Awake fills it from the scene; a checkpoint's position in
    /// this list equals its slot digit.
    /// </summary>
    public List<Checkpoint> checkpoints = new List<Checkpoint>();
    public List<EventPlay> preSpawnEvents = new List<EventPlay>();

    /// <summary>
    /// Build index of the loading scene, which is handed the real target through
    /// LoadingScreen.SceneBuildIndex.
    /// </summary>
    private const int _loadSceneIndex = 1;
    private const int _gameIndexOffset = 2;
    private const int _splashIndexOffset = _gameIndexOffset+10;

    public Player player;
    public CameraControl playerCamera;

    private bool startFinished;
    public bool gameOverTriggered;

    public bool debugModeActive;
    private bool allowDebugMode;
    /// <summary>
    /// Number of keys of the debug sequence in Update typed in the right order so far.
    /// </summary>
    private int debugModeActivation;

    private bool cutSceneActive;
    public bool CutSceneActive
    {
        get { return cutSceneActive; }
        set 
        {
            // Only a real change runs BeginCutscene or EndCutscene, so setting the same value
            // twice does nothing.
            if (cutSceneActive != value)
            {
                cutSceneActive = value;
                Debug.Log((cutSceneActive ? "Starting" : "Ending") + " cutscene");
                if (cutSceneActive)
                {
                    BeginCutscene();
                }
                else
                {
                    EndCutscene();
                }
            }
        }
    }

    private List<LookAtTarget> lookAtDisabled = new List<LookAtTarget>();
    private List<VirtualGamepad> gamepadsDisabled = new List<VirtualGamepad>();

    private void Awake()
    {
        Debug.Log("SceneManger Awake");

        Instance = this;

        AudioListener.pause = false;
        GlobalVariables.Reset();
        GameManager.Instance.GamePaused = false;

        // The scene's checkpoints are collected, sorted by ID and renumbered only when none were
        // assigned by hand.
        if (checkpoints.Count == 0)
        {
            checkpoints.AddRange(FindObjectsOfType<Checkpoint>());
            checkpoints.Sort((x, y) => x.ID.CompareTo(y.ID));
            // Scene number used in IDs: build index 4 gives scene 2, so its checkpoints become 20,
            // 21, 22 and so on.
            int sceneIndex = SceneManager.GetActiveScene().buildIndex - _gameIndexOffset;
            for (int i = 0; i < checkpoints.Count; i++)
            {
                // Logs a checkpoint whose stored ID does not match its sorted position or this
                // scene; it is renumbered either way.
                if ((checkpoints[i].ID % 10) != i || checkpoints[i].ID / 10 != sceneIndex)
                {
                    Debug.LogError("Checkpoint " + checkpoints[i].ID + " is numbered wrong in scene " + SceneManager.GetActiveScene().name);
                }
                checkpoints[i].ID = sceneIndex * 10 + i;
            }
        }

        if (checkpoints.Count > 0)
        {
            // Only the slot digit of CurrentProgress counts, clamped to the checkpoints that
            // exist: 47 in a scene with three checkpoints picks slot 2, and CurrentProgress
            // becomes that checkpoint's own ID in this scene.
            int checkPIndex = Mathf.Clamp(CheckpointIndex(CurrentProgress), 0, checkpoints.Count - 1);
            CurrentProgress = checkpoints[checkPIndex].ID;
            checkpoints[checkPIndex].IncreaseGlobalVariable();

            for (int i = 0; i < preSpawnEvents.Count; i++)
            {
                // Events without requirements always fire; the others fire only when their
                // requirements hold.
                if (preSpawnEvents[i].RequirementsFulfilled() || preSpawnEvents[i].requirements.Count == 0)
                {
                    preSpawnEvents[i].TriggerEvent();
                }
            }
            // Saving here records the spawn checkpoint whenever a scene is entered, whatever route
            // led to it.
            SaveCheckpoint(checkpoints[checkPIndex].ID);
        }

        if (player == null || playerCamera == null)
        {
            // The main menu scene may have no player, so the search and the error are skipped
            // there.
            if (Menu.MenuType != Menu.MenuTypes.Main)
            {
                Debug.LogError("Player or camera reference not set in SceneHandler! Please assign reference.");
                player = FindObjectOfType<Player>();
                playerCamera = FindObjectOfType<CameraControl>();
            }
        }

        for (int i = 0; i < 10; i++)
        {
            GameManager.Instance.PlayerOccupied = false;
        }

        // The scene starts behind a fully opaque overlay that Start fades out.
        OverlayImages.Instance.allOverlays[0].opacity = 1;

        // Settings are reloaded from file and applied again on every scene load.
        GameSettings.LoadSettingsFromFile();
        GameSettings.Instance.ApplyAllSettingsInScene();

        GraphicSettings.LoadGraphicsFile();
        GraphicSettings.Instance.ApplyAllSettings();
    }

    public static void SaveCheckpoint(int id)
    {
        Debug.Log("Saving CP: " + id);

        // The whole save is read, changed and written back, so its other fields are kept.
        SaveManager.SaveFile save = SaveManager.ReadSaveFile();

        save.Current = id;
        // Progression only grows: with Progression 35, saving 21 sets Current to 21 and keeps
        // Progression at 35.
        save.Progression = (id > save.Progression) ? id : save.Progression;

        SaveManager.WriteSaveFile(save);
        CurrentProgress = id;
    }

    public static void LoadSplashscreen(int checkpointID)
    {
        // Set before the load so the new scene's Awake picks this checkpoint.
        CurrentProgress = checkpointID;
        LoadingScreen.SceneBuildIndex = SplashSceneIndex(checkpointID);
        SceneManager.LoadScene(_loadSceneIndex);

        Debug.Log("SceneManger LoadSplash");
    }
    public static void LoadCheckPoint(int id, bool loadingScene = true)
    {
        Debug.Log("Loading checkpoint " + id);
        CurrentProgress = id;
        // CurrentProgress is set first because LoadScene derives the target scene from it.
        LoadScene(loadingScene);
    }
    private static void LoadScene(bool loadingScene = true)
    {
        int sceneIndex = SceneIndex(CurrentProgress);

        // Either go through the loading scene, handing it the target index, or open the target
        // scene directly.
        if (loadingScene)
        {
            LoadingScreen.SceneBuildIndex = sceneIndex;
            SceneManager.LoadSceneAsync(_loadSceneIndex);
        }
        else
        {
            SceneManager.LoadSceneAsync(sceneIndex);
        }
    }
    private static void ResetScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void Start()
    {
        // Same clamped slot as in Awake; the player is placed at that checkpoint.
        if (player != null && checkpoints.Count > 0)
        {
            // Start repeats the clamp from Awake, which also does it only when checkpoints exist.
            int checkPIndex = Mathf.Clamp(CheckpointIndex(CurrentProgress), 0, checkpoints.Count - 1);
            CurrentProgress = checkpoints[checkPIndex].ID;
            checkpoints[checkPIndex].SpawnPlayer(player.gameObject);
        }

        OverlayImages.Instance.allOverlays[0].Fade(0, 3);

        if (player != null)
        {
            // Death events from the player go to PlayerDied with its default delays.
            player.PlayerDied += PlayerDied;
        }

        Debug.Log("SceneManger Start");

        // The master volume setting ramps up from zero in FadeInVolume while every AudioManager
        // volume type fades to 1.
        StartCoroutine(FadeInVolume());
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.MasterVolume, 1, 1f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.AmbienceVolume, 1, 1f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.SFXVolume, 1, 1f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.DialogueVolume, 1, 1f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.MusicVolume, 1, 1f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.MenuSoundsVolume, 1, 1f);

        // DeactivateCheckpoint is called on the current checkpoint and every earlier one: slot 2
        // deactivates slots 2, 1 and 0.
        if (checkpoints.Count > 0)
        {
            int checkPIndex = Mathf.Clamp(CheckpointIndex(CurrentProgress), 0, checkpoints.Count - 1);
            for (int i = checkPIndex; i >= 0; i--)
            {
                checkpoints[i].DeactivateCheckpoint();
            }
        }

        startFinished = true;
    }

    private void Update()
    {
        // F1 is ignored while the game is paused.
        if (Input.GetKeyDown(KeyCode.F1) && !GameManager.Instance.GamePaused)
        {
            // The name joins unscaled time in tenths of a second, padded to six digits, with a
            // random number, so two shots in the same tenth rarely share a name.
            string filename = "TTW_Screenshot_" + (Time.unscaledTime * 10).ToString("000000") + "_" + UnityEngine.Random.Range(1, 9999).ToString("0000") + ".png";

            // Supersize factor aiming at about 4000 pixels wide: a 1920-wide display gives 2.08,
            // rounded up to 3.
            float res = 4000.0f / Screen.currentResolution.width;
            Application.CaptureScreenshot(filename, Mathf.CeilToInt(res));
            Debug.Log("SCREENSHOT CAPTURED: " + filename);
        }

        // Each key press either advances the eight-key sequence by one step or, if it is not the
        // expected key, resets it to zero; the eighth correct key turns debug mode on.
        if (!debugModeActive && allowDebugMode && Input.anyKeyDown)
        {
             if (debugModeActivation == 0 && Input.GetKeyDown(KeyCode.S))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 1 && Input.GetKeyDown(KeyCode.U))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 2 && Input.GetKeyDown(KeyCode.P))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 3 && Input.GetKeyDown(KeyCode.E))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 4 && Input.GetKeyDown(KeyCode.R))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 5 && Input.GetKeyDown(KeyCode.M))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 6 && Input.GetKeyDown(KeyCode.O))
            {
                debugModeActivation++;
            }
            else if (debugModeActivation == 7 && Input.GetKeyDown(KeyCode.M))
            {
                debugModeActive = true;
            }
            else
            {
                debugModeActivation = 0;
            }
        }

        // Debug keys follow; each one that loads a scene turns debug mode off first.
        if (debugModeActive && allowDebugMode)
        {
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Alpha0))
            {
                debugModeActive = false;
                LoadNextLevel();
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Alpha9))
            {
                debugModeActive = false;
                // First checkpoint of this scene: build index 5 gives ID 30.
                int sceneRestart = (SceneManager.GetActiveScene().buildIndex - _gameIndexOffset) * 10;
                LoadCheckPoint(sceneRestart);
            }
            if (Input.GetKey(KeyCode.LeftShift))
            {
                // 10 marks that no slot key is held, since every valid slot is below 10.
                int newSlot = 10;
                if (Input.GetKey(KeyCode.Alpha1))
                {
                    newSlot = 0;
                }
                else if (Input.GetKey(KeyCode.Alpha2))
                {
                    newSlot = 1;
                }
                else if (Input.GetKey(KeyCode.Alpha3))
                {
                    newSlot = 2;
                }
                else if (Input.GetKey(KeyCode.Alpha4))
                {
                    newSlot = 3;
                }
                else if (Input.GetKey(KeyCode.Alpha5))
                {
                    newSlot = 4;
                }
                else if (Input.GetKey(KeyCode.Alpha6))
                {
                    newSlot = 5;
                }
                
                if(newSlot < 10)
                {
                    debugModeActive = false;
                    // Keeps this scene's tens and replaces the slot: CurrentProgress 34 with
                    // Shift+3 gives 32.
                    int cp = ((CurrentProgress / 10) * 10) + newSlot;
                    DialogueSystem.TapeGraveyard.Clear();
                    LoadCheckPoint(cp);
                }                
            }
            if (Input.GetKeyDown(KeyCode.P))
            {
                CameraControl cam = FindObjectOfType<CameraControl>();
                DialogueSystem ds = FindObjectOfType<DialogueSystem>();
                if (cam != null && ds != null)
                {
                    // Plays a randomly chosen dialogue clip on the camera's first actor, only when
                    // both a camera and a dialogue system are found.
                    DialogueSystem.PlayDialogue(ds.database.allDialogueObjects[UnityEngine.Random.Range(0, ds.database.allDialogueObjects.Count)].soundClipName, false, false, cam.actors[0].gameObject, null, 0.5f);
                }
            }
            if (Input.GetKeyDown(KeyCode.O))
            {
                // O switches between normal speed and four times speed.
                if (Time.timeScale != 4)
                {
                    Time.timeScale = 4;
                }
                else
                {
                    Time.timeScale = 1;
                }
            }
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void LoadNextLevel()
    {
        // First checkpoint of the next build scene: build index 3 gives (3 + 1 - 2) * 10 = 20.
        int checkpointID = (SceneManager.GetActiveScene().buildIndex + 1 - _gameIndexOffset) * 10;
        // The ID reached decides which completion achievement and chapter stat are set; IDs
        // without a case set neither.
        switch (checkpointID)
        {         
            case 10:
                //Intro cinematic
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE0);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 1);
                break;
			case 20:
                //Tarmac
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE1);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 2);
                break;
            case 50:
                //The Complex
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE2);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 3);
                break;
            case 60:
                //TheCave
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_ERIKCABIN);
                break;
            case 70:
                //TheBattle
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE3);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 4);
                break;
            case 80:
                //ExitStair
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE4);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 5);
                break;
        }

        LoadCheckPoint(checkpointID);
    }


    private void BeginCutscene()
    {
        GameManager.Instance.PlayerOccupied = true;
    }

    private void EndCutscene()
    {
        GameManager.Instance.PlayerOccupied = false;
    }

    /// <summary>
    /// Ramps MasterVolume from 0 to the stored value over 0.5 seconds, e.g. half of it at 0.25
    /// seconds; the stored value is read once at the start so the ramp keeps a fixed target.
    /// </summary>
    private IEnumerator FadeInVolume()
    {
        // fade in player volume so player don't scream too loud
        float startTime = Time.time;
        float fadeintime = 0.5f;

        float targetVolume = GameSettings.Instance.MasterVolume;

        while (true)
        {
            float duration = Time.time - startTime;
            float progress = Mathf.Clamp01(duration / fadeintime);

            GameSettings.Instance.MasterVolume = progress * targetVolume;

            // Ends after the frame that sets the full target volume.
            if (progress >= 1)
            {
                break;                
            }

            yield return new WaitForEndOfFrame();
        }
    }

    //Player died
    public void PlayerDied(float secondsBeforeBlack = 5, float secondsAfterBlack = 3)
    {
        // Only the first death counts: the coroutine sets gameOverTriggered and CutSceneActive, so
        // later calls, and deaths during cutscenes, are ignored.
        if (!gameOverTriggered && !CutSceneActive)
        {
            StartCoroutine(GameOverCoroutine(secondsBeforeBlack, secondsAfterBlack));

            // The death count is raised by one and the value read back from the save is sent as
            // the player_death stat.
            SaveManager.ReadSaveFile().Deaths = (SaveManager.ReadSaveFile().Deaths + 1);
            SaveManager.WriteSaveFile(null);
            AchievementsAndStats.SetStat(AchievementsAndStats.Stat.player_death, SaveManager.ReadSaveFile().Deaths);
        }
    }

    private IEnumerator GameOverCoroutine(float secondsBeforeBlack = 5, float secondsAfterBlack = 3)
    {
        gameOverTriggered = true;
        float startTime = Time.time;
        // Marking a cutscene sets PlayerOccupied; any running dialogue is then aborted.
        CutSceneActive = true;
        DialogueSystem.AbortDialogue(true, true, true);

        yield return new WaitForSeconds(secondsBeforeBlack);

        // Ambience, SFX and music go silent before the screen turns black; dialogue and master
        // volume are not touched here.
        AudioManager.Instance.SetVolume(AudioManager.VolumeType.AmbienceVolume, 0);
        AudioManager.Instance.SetVolume(AudioManager.VolumeType.SFXVolume, 0);
        AudioManager.Instance.SetVolume(AudioManager.VolumeType.MusicVolume, 0);

        // Overlay 0 turns opaque again almost at once, matching the opaque overlay the reloaded
        // scene starts with in Awake.
        OverlayImages.Instance.allOverlays[0].Fade(1, 0.05f);

        yield return new WaitForSeconds(secondsAfterBlack);

        // Reloads through the loading screen at the last checkpoint ID held in CurrentProgress.
        LoadCheckPoint(CurrentProgress);
    }
}
