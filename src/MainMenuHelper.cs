using static DialogueSystem;
using UnityEngine;

public class MainMenuHelper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Cleared each time the main menu starts, so nothing carries over from a previous run.
        TapeGraveyard.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // Refresh the device first so the cursor below matches the latest input.
        PlayerInput.UpdateInputDevice();
        // Any device other than mouse and keyboard hides and locks the cursor, so it cannot drift
        // over the menu.
        if (PlayerInput.lastInputDevice == PlayerInput.Devices.KEYBOARD_MOUSE)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }
}
