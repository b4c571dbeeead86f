/*
 * Locks and hides the cursor, waits briefly, then loads game and graphics settings from file. Only
 * when flagged as the boot scene does it also choose the main menu, read the save, refresh
 * achievement progress and open the splash screen.
 */
using System.Collections;
using System.Collections.Generic;



using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGameInBootScene : MonoBehaviour
{
    [Tooltip("This script should only be used in the boot scene!")]
    public bool thisIsBootScene = false;

    void Start()
    {
        StartCoroutine(StartGame());
    }

    IEnumerator StartGame()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        yield return new WaitForSeconds(0.5f);
        GameSettings.LoadSettingsFromFile();
        GraphicSettings.LoadGraphicsFile();

        yield return new WaitForSeconds(0.1f);

        // Settings load in any scene using this script, but only the boot scene goes on to the
        // splash screen.
        if (thisIsBootScene)
        {
            Menu.MenuType = Menu.MenuTypes.Main;
            SaveManager.SaveFile save = SaveManager.ReadSaveFile();
            AchievementsAndStats.UpdateAllProgress();
            SceneHandler.LoadSplashscreen(save.Current);
        }
        yield break;
    }

    void UpdateSettingsFromResolutionDialogue()
    {
        int index = 0;
        // If several resolutions match, the last one wins. If none match, the index stays 0, the
        // first listed resolution.
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if (Screen.currentResolution.Equals(Screen.resolutions[i]))
            {
                index = i;
            }
        }
        GraphicSettings.Instance.ResolutionIndex = index;
        GraphicSettings.Instance.Fullscreen = Screen.fullScreen;
        // The cast needs the quality level numbers to match the Qualities enum values.
        GraphicSettings.Instance.GraphicsQuality = (GraphicSettings.Qualities)QualitySettings.GetQualityLevel();
        GraphicSettings.Instance.ApplyAllSettings();
        GraphicSettings.SaveGraphicsFile();
    }
}
