/*
 * Controls the menu layer every frame: which root panel the child panels return to, cursor
 * behavior and pausing. Awake collects every BasePanel beneath this object, inactive ones
 * included, and shows the main panel when the static menu type is Main, and Start gives each panel
 * the shared swap sound. Update reparents panels, sets cursor visibility and lock by input device,
 * and in Pause mode opens or closes the pause menu on the pause and back buttons. MenuType is
 * static, so it keeps its value across scene loads and is set by other panels before they load a
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
	public enum MenuTypes
	{
		Pause,
		Main
	}

	public AudioSource SwapSource;
	public List<AudioSource> PauseAudioSources;
    public BasePanel MainMenuPanel;
	public BasePanel PausePanel;
	public static MenuTypes MenuType;

	readonly List<BasePanel> menuPages = new List<BasePanel>();

	void Awake()
	{
		menuPages.Clear();
		menuPages.AddRange(GetComponentsInChildren<BasePanel>(true));
		if (MenuType == MenuTypes.Main)
		{
			MainMenuPanel.gameObject.SetActive(true);
		}
	}

	void Start()
	{
		foreach (var audioSource in PauseAudioSources)
		{
			// These sources keep playing while the audio listener is paused.
			audioSource.ignoreListenerPause = true;
		}

		foreach (var menu in menuPages)
		{
			menu.SwapSource = SwapSource;
		}
	}

	void Update()
    {
		//set menu
		if (GameManager.Instance.GamePaused || MenuType == MenuTypes.Main)
		{
			for (int i = 0; i < menuPages.Count; i++)
			{
	  			// Only panels whose parent is one of the two root panels are repointed, to the
	  			// root matching the current menu type, so shared subpanels back out to the right
	  			// one.
	  			if (menuPages[i].Parent == MainMenuPanel || menuPages[i].Parent == PausePanel)
					menuPages[i].Parent = MenuType == MenuTypes.Main ? MainMenuPanel : PausePanel;
			}
		}
      

		bool IsinMenu = GameManager.Instance.GamePaused || MenuType == MenuTypes.Main;
		PlayerInput.UpdateInputDevice();
		if (PlayerInput.lastInputDevice == PlayerInput.Devices.KEYBOARD_MOUSE)
		{
			Cursor.visible = IsinMenu;
			Cursor.lockState = CursorLockMode.None;
			// In menus the cursor is confined to the window, and during play it is locked.
			Cursor.lockState = IsinMenu ? CursorLockMode.Confined : CursorLockMode.Locked;
		}
		else
		{
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			//make sure the events system has a current selected
			if (IsinMenu && EventSystem.current.currentSelectedGameObject == null)
			{
				foreach (var menu in menuPages)
				{
					if (menu.gameObject.activeSelf)
					{
						EventSystem.current.SetSelectedGameObject(menu.FirstSelectedObject);
					}
				}
			}
		}

		//if game started
		if (MenuType == MenuTypes.Pause)
		{

			//open pause menu or close
			bool menuButton = PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_PAUSE);
			bool backButton = PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK);

			// Pause or back closes the menu only while the pause panel itself is showing, so
			// pressing back inside a subpanel does nothing here.
			if (GameManager.Instance.GamePaused && PausePanel.gameObject.activeInHierarchy)
			{
				if (menuButton || backButton)
				{
					UnpauseGame();
				}
			}
			else if (menuButton && !GameManager.Instance.PlayerOccupied)
			{
				PauseGame();
			}
		}
	}

	public void PauseGame()
	{
		GameManager.Instance.GamePaused = true;
		PausePanel.gameObject.SetActive(true);
		AudioManager.Instance.EnterExitMenu(true);
		EventSystem.current.SetSelectedGameObject(PausePanel.FirstSelectedObject);
			
	}

	public void UnpauseGame()
	{
		GameManager.Instance.GamePaused = false;
		PausePanel.gameObject.SetActive(false);
		AudioManager.Instance.EnterExitMenu(false);
	   
		// Unpausing saves both settings files and applies the graphics settings, so changes made
		// in submenus are kept.
		GameSettings.SaveSettingsToFile();
		GraphicSettings.SaveGraphicsFile();
		GraphicSettings.Instance.ApplyAllSettings();
	}

}
