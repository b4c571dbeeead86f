/*
 * A settings menu that has only the shared open, close and selection behavior of the menu base
 * class.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenuHandler : MenuHandlerBase
{

}
