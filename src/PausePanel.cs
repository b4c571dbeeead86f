/*
 * Pause panel buttons: resume unpauses through the scene's Menu, and exit also switches to the
 * main menu type and loads the splash screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PausePanel : BasePanel
{


	public void ResumeButton()
	{
        FindObjectOfType<Menu>().UnpauseGame();
	}

    public void ExitButton()
    {
        // Resuming first saves the settings and hides the pause panel before the scene changes.
        ResumeButton();
        Menu.MenuType = Menu.MenuTypes.Main;
        SaveManager.SaveFile save = SaveManager.ReadSaveFile();
        SceneHandler.LoadSplashscreen(save.Current);
    }
}
