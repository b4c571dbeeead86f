/*
 * Each frame, shows one of two editor-set strings in the attached UI Text, gamepad or keyboard,
 * according to PlayerInput.lastInputDevice; any other device value leaves the current text
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextDeviceDependant : MonoBehaviour
{
    public Text Text;

    public string gamepad = "gamepad";
    public string keyboard = "Keyboard";

    private void Awake()
    {
        if (Text == null)
        {
            Text = GetComponent<Text>();
        }
    }

    private void Update ()
    {
        switch(PlayerInput.lastInputDevice)
        {
            case PlayerInput.Devices.GAMEPAD:
                Text.text = gamepad;
                break;
            case PlayerInput.Devices.KEYBOARD_MOUSE:
                Text.text = keyboard;
                break;
        }
    }
}
