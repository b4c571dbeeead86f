/*
 * Handles the main menu's continue and quit buttons, with a static flag that blocks both while a
 * game start is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuPanel : BasePanel
{
    public static bool IsStarting = false;
    public void ContinueButton()
    {
        if (!IsStarting)
            StartCoroutine(StartGameFromMenu());
    }

	public void QuitButton()
	{
        if (!IsStarting)
        {
            SaveManager.WriteSaveFile();
            Application.Quit();
        }
	}

    public IEnumerator StartGameFromMenu()
    {
        MainMenuPanel.IsStarting = true;

        // Set to pause menu so the quick-load doesn't lead to main menu
        Menu.MenuType = Menu.MenuTypes.Pause;
        // deactivate the main menu
        gameObject.SetActive(false);

        // Loads the checkpoint recorded as current in the save file; the flag is cleared right
        // after, before the coroutine's single yield.
        SceneHandler.LoadCheckPoint(SaveManager.ReadSaveFile().Current);

        MainMenuPanel.IsStarting = false;

        yield return null;
    }

}
