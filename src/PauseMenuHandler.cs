/*
 * Pause menu actions: resume closes the menu and hides the cursor, while exit unpauses and loads
 * the splash screen for the saved checkpoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuHandler : MenuHandlerBase
{
	public void ResumeButton()
	{
		CloseThisMenu(false);
		GameManager.Instance.GamePaused = false;
		Cursor.visible = false;
	}

	public void ExitButton()
	{
        GameManager.Instance.GamePaused = false;
        SaveManager.SaveFile save = SaveManager.ReadSaveFile();
        SceneHandler.LoadSplashscreen(save.Current);
	}
}
