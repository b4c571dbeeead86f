/*
 * Main menu button handlers, where exiting quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuHandler : MenuHandlerBase
{
	public void StartGameButton()
	{

	}

	public void ExitGameButton()
	{
		Application.Quit();
	}

}
