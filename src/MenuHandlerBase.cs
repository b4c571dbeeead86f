using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuHandlerBase : MonoBehaviour
{
	public MenuHandlerBase parent;

	/// <summary>
	/// Closes this menu without reopening its parent, then opens the target. A menu opened without
	/// a parent takes this one as its parent for the back action, unless it is this menu or this
	/// menu's parent (backing out), so a root menu stays without a parent.
	/// </summary>
	public void OpenMenu(MenuHandlerBase menu)
	{
		CloseThisMenu(false);
		menu.gameObject.SetActive(true);
		//if no Parent select One
		if (menu.parent == null && menu != this && menu != parent)
		{
			menu.parent = this;
		}

		GameObject selectableTarget = FindFirstEnabledSelectable(menu.gameObject);
		SetSelected(selectableTarget);
	}

	public void OpenThisMenu()
	{
		OpenMenu(this);
	}

	public void CloseThisMenu(bool activateParent)
	{
		if (parent != null)
		{
			if (activateParent)
			{
				OpenMenu(parent);
				return;
			}
		}
		SetSelected(null);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns null when no child is both active and interactable.
	/// </summary>
	public static GameObject FindFirstEnabledSelectable(GameObject gameObject)
	{
		GameObject go = null;
		var selectables = gameObject.GetComponentsInChildren<Selectable>(true);
		foreach (var selectable in selectables)
		{
			if (selectable.IsActive() && selectable.IsInteractable())
			{
				go = selectable.gameObject;
				break;
			}
		}
		return go;
	}

	/// <summary>
	/// Keeps the selection only when a joystick is connected; otherwise it is cleared at once so
	/// mouse users get no highlighted element.
	/// </summary>
	public static void SetSelected(GameObject go)
	{
		EventSystem.current.SetSelectedGameObject(go);

		
		if (Input.GetJoystickNames().Length > 0)
		{
			return;
		}

		EventSystem.current.SetSelectedGameObject(null);

	}
}
