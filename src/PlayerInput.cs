#region NameSpaces
using UnityEngine;
using System.Collections.Generic;
#endregion

public class PlayerInput
{
    #region Enumerations

    /// <summary>
    /// All of our buttons that we can possibly use in our game
    /// </summary>
    public enum Buttons
    {
        // Game Buttons
        GAME_FLASHLIGHT,
        GAME_INTERACT,
        GAME_SPRINT,
        GAME_SNEAK,
        GAME_PAUSE,
        GAME_START, 

        // Menu Buttons
        MENU_SELECT,
        MENU_BACK,
        MENU_UP_DOWN,
        MENU_LEFT_RIGHT,

        //Splash Buttons

        SPLASH_PLAY, 
        SPLASH_QUIT,

        //Journal Buttons
        JOURNAL_QUIT
    }

    public enum Devices
    {
        KEYBOARD_MOUSE,
        GAMEPAD
    }

    #endregion

    #region Classes

    /// <summary>
    /// This class holds the binding information of a specific button, 
    /// it will hold a name for a keyboard button, and a unique name for
    /// at least one controller button. If desired, we can extend this
    /// to hold multiple controller buttons. 
    /// </summary>
    public class ButtonBinding
    {
        /// <summary>
        /// This list contains all possible mappings for a single button. 
        /// </summary>
        public List<DeviceButton> deviceButtonNames = new List<DeviceButton>();

        public ButtonBinding() { }

        public ButtonBinding(DeviceButton[] buttonsToSet)
        {
            for (int i = 0; i < buttonsToSet.Length; i++)
            {
                deviceButtonNames.Add(buttonsToSet[i]);
            }
        }
    }

    /// <summary>
    /// The device button class determines which device a certain button name belongs to
    /// </summary>
    public class DeviceButton
    {
        public string keyName;
        public Devices device;
        public DeviceButton(string nameToSet, Devices deviceToSet)
        {
            keyName = nameToSet;
            device = deviceToSet;
        }
    }

    /// <summary>
    /// This class holds all of the information about a specific player button.
    /// When we get the value of the button from input, we save it here.
    /// </summary>
    public class ButtonData
    {
        public Buttons associatedButton;
        public float currentValue;
        private bool pressed, pressedLastFrame;
        private int frameOfLatestCheck;
        private int pressTimeOut;

        public float GetCurrentValue()
        {
            UpdateState();
            return currentValue;
        }

        public void SetCurrentValue(float newValue)
        {
            // Clamped to -1..1 so a negative stick or key axis keeps its sign and reads as pressed;
            // a timed press from SetPress holds its value until its frame.
            if (pressTimeOut <= Time.frameCount)
                currentValue = Mathf.Clamp(newValue, -1f, 1f);
            UpdateState();
        }

        public bool GetPressed()
        {
            UpdateState();
            return pressed;
        }

        public bool GetPressedDown()
        {
            UpdateState();
            return (pressed && !pressedLastFrame);
        }

        public bool GetPressedUp()
        {
            UpdateState();
            return (!pressed && pressedLastFrame);
        }
        public void SetPress(int forFrames)
        {
            currentValue = 1.0f;
            // The press lasts until Time.frameCount reaches this frame, and UpdateState then
            // clears it.
            pressTimeOut = Time.frameCount + forFrames;
            UpdateState();
        }
        public void SetRelease()
        {
            currentValue = 0.0f;
            pressTimeOut = 0;
            UpdateState();
        }
        public void Reset()
        {
            currentValue = 0.0f;
            pressed = false;
            pressedLastFrame = false;
            frameOfLatestCheck = 0;
            pressTimeOut = 0;
        }

        private void UpdateState()
        {
            // Runs at most once per frame, so several Get calls in one frame see the same pressed
            // and pressedLastFrame; without this guard a second call would copy pressed into
            // pressedLastFrame and a press-down would be lost.
            if (Time.frameCount != frameOfLatestCheck)
            {
                frameOfLatestCheck = Time.frameCount;
                pressedLastFrame = pressed;
                // A timeout of 0 means no timed press is pending; once the frame count reaches the
                // stored frame, the simulated press ends. For example, SetPress(3) on frame 100
                // holds the value at 1 until frame 103.
                if (pressTimeOut > 1 && pressTimeOut <= frameOfLatestCheck)
                {
                    currentValue = 0.0f;
                    pressTimeOut = 0;
                }
                // A value counts as pressed from half travel, so a raw axis of -0.6 is pressed and
                // 0.4 is not.
                pressed = (Mathf.Abs(currentValue) >= 0.5f);
            }
        }

    }

    #endregion

    #region Events

    public delegate void DeviceChange(Devices device);

    // This is a static event declaration. You should never have to change this declaration.
    public static event DeviceChange OnDeviceChange;

    #endregion

    #region Properties

    // This is a list of bindings for buttons for every button in our game. 
    // It is populated in our InitializeButtonMapping function
    static List<ButtonBinding> buttonBindings = new List<ButtonBinding>();

    // This is the important thing. Instead of making functions for every single
    // one of our buttons, we are going for a more unified system where we just have
    // get button functions to handle all of our buttons. That's why we have these
    // ButtonData classes, because they hold the information for when we call GetButton functions
    public static List<ButtonData> playerButtonData = new List<ButtonData>();

    // This holds the last input device that was used by the player
    public static Devices lastInputDevice = Devices.KEYBOARD_MOUSE;

    // At first we need to make sure that the button mapping is initialized
    private static bool mappingInitialized = false;

    private static float lStickDiagonal = 1.41f;
    private static float rStickDiagonal = 1f;
    private static float lStickMultiply = 1.1f;
    private static float rStickMultiply = 2f;

    #endregion

    #region Public Functions

    /// <summary>
    /// This function will be responsible for initializing our button mappings. It loops through the total
    /// number of buttons in our game, and sets them up with certain keyboard keys, and controller keys.
    /// </summary>
    public static void InitializeButtonMapping()
    {
        // First, get the total count of buttons in the game
        int nameCount = System.Enum.GetNames(typeof(Buttons)).Length;
        // The enum is indexed by casting to int, so bindings and data must keep one entry per enum
        // value, in enum order.
        playerButtonData.Capacity = nameCount;
        // Loop through all buttons, and set them up with default values
        for (int i = 0; i < nameCount; i++)
        {
            // ADD A NEW BINDING + DATA
            buttonBindings.Add(new ButtonBinding());
            ButtonData stateData = new ButtonData();
            stateData.associatedButton = (Buttons)i;
            playerButtonData.Add(stateData);
        }

        // Set each button's default buttons
        buttonBindings[(int)Buttons.GAME_FLASHLIGHT] = new ButtonBinding(
            new DeviceButton[] {
                new DeviceButton("k_LMB", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_R3", Devices.GAMEPAD)
            });

        buttonBindings[(int)Buttons.GAME_INTERACT] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_E", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_X", Devices.GAMEPAD)
           });
        buttonBindings[(int)Buttons.GAME_SPRINT] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_Shift", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_R2", Devices.GAMEPAD)
          });
        buttonBindings[(int)Buttons.GAME_SNEAK] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_Ctrl", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_L2", Devices.GAMEPAD)
          });
        buttonBindings[(int)Buttons.GAME_PAUSE] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_Escape", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_Start", Devices.GAMEPAD)
          });
        buttonBindings[(int)Buttons.GAME_START] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_Space", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_Start", Devices.GAMEPAD)
          });
        buttonBindings[(int)Buttons.MENU_SELECT] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_E", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_A", Devices.GAMEPAD)
          });
        buttonBindings[(int)Buttons.MENU_BACK] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_Escape", Devices.KEYBOARD_MOUSE),
                new DeviceButton("k_Q", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_B", Devices.GAMEPAD)
          });

        buttonBindings[(int)Buttons.MENU_UP_DOWN] = new ButtonBinding(
            new DeviceButton[] {
                new DeviceButton("k_WS", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_LStick_Y", Devices.GAMEPAD),
                new DeviceButton("x_Dpad_Y", Devices.GAMEPAD)
            });
        buttonBindings[(int)Buttons.MENU_LEFT_RIGHT] = new ButtonBinding(
            new DeviceButton[] {
                new DeviceButton("k_AD", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_LStick_X", Devices.GAMEPAD),
                new DeviceButton("x_Dpad_X", Devices.GAMEPAD)
            });

        //Splash Button Assignments 
        buttonBindings[(int)Buttons.SPLASH_PLAY] = new ButtonBinding(
           new DeviceButton[] {
                new DeviceButton("k_Enter", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_A", Devices.GAMEPAD)
            });
        buttonBindings[(int)Buttons.SPLASH_QUIT] = new ButtonBinding(
            new DeviceButton[] {
                new DeviceButton("k_Escape", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_B", Devices.GAMEPAD)
            });

        buttonBindings[(int)Buttons.JOURNAL_QUIT] = new ButtonBinding(
            new DeviceButton[] {
                new DeviceButton("k_Q", Devices.KEYBOARD_MOUSE),
                new DeviceButton("x_B", Devices.GAMEPAD)
            });
        // Set our Mapping to initialized so we don't need to call it again
        mappingInitialized = true;
    }

    /// <summary>
    /// This function will be used to update what our input device is set to. 
    /// It will specifically check for mouse/keyboard input first, then the second
    /// if statement will check for controller input, and will prioritize it if there
    /// is any controller input. 
    /// </summary>
    public static void UpdateInputDevice()
    {
        Devices inputDeviceCheck = lastInputDevice;
        // First, check to see if there are mouse movements, or 
        // any key was pressed on the keyboard
        if (Mathf.Abs(Input.GetAxis("k_Mouse_X")) > .1f ||
            Mathf.Abs(Input.GetAxis("k_Mouse_Y")) > .1f ||
            Input.anyKeyDown)
        {
            // Specify that we should set our inputDeviceCheck to keyboard and mouse
            inputDeviceCheck = Devices.KEYBOARD_MOUSE;
        }

        // Next, check for controller input. We specifically want this
        // if statement to be independant of our first if statement because
        // controller input is MORE important that mouse/keyboard input.
        if (Mathf.Abs(Input.GetAxis("x_RStick_X")) > .1f ||
            Mathf.Abs(Input.GetAxis("x_RStick_Y")) > .1f ||
            Mathf.Abs(Input.GetAxis("x_LStick_X")) > .1f ||
            Mathf.Abs(Input.GetAxis("x_LStick_Y")) > .1f ||
            Mathf.Abs(Input.GetAxis("x_Dpad_X")) > .1f ||
            Mathf.Abs(Input.GetAxis("x_Dpad_Y")) > .1f ||
            Input.GetKeyDown(KeyCode.JoystickButton0) ||
            Input.GetKeyDown(KeyCode.JoystickButton1) ||
            Input.GetKeyDown(KeyCode.JoystickButton2) ||
            Input.GetKeyDown(KeyCode.JoystickButton3) ||
            Input.GetKeyDown(KeyCode.JoystickButton4) ||
            Input.GetKeyDown(KeyCode.JoystickButton5) ||
            Input.GetKeyDown(KeyCode.JoystickButton6) ||
            Input.GetKeyDown(KeyCode.JoystickButton7) ||
            Input.GetKeyDown(KeyCode.JoystickButton8) ||
            Input.GetKeyDown(KeyCode.JoystickButton9))
        {
            // Specify that we should set our inputDeviceCheck to Controller
            inputDeviceCheck = Devices.GAMEPAD;
        }

        // Subscribers are only told on an actual change, and the check for null avoids invoking an
        // event that has no handlers.
        if (inputDeviceCheck != lastInputDevice && OnDeviceChange != null)
        {
            OnDeviceChange(inputDeviceCheck);
        }
        // Set our lastInputDevice before exiting
        lastInputDevice = inputDeviceCheck;
    }

    /// <summary>
    /// This function will check for input for our desired buton. It will use the button bindings for our button
    /// specified in our Buttons enum. It will go through every device button for our button and check its value,
    /// and set our lastInputDevice to that device. 
    /// </summary>
    /// <param name="button">Button.</param>
    public static float GetValue(Buttons button)
    {
        // First check if our mappings are initialized
        if (!mappingInitialized)
        {
            InitializeButtonMapping();
        }

        // Set our return value to 0
        float returnValue = 0.0f;
        Devices inputDeviceCheck = lastInputDevice;
        // Cast our enum to int to index this list
        int indexCheck = (int)button;


        // Loop through every device binding for our specific button
        for (int i = 0; i < buttonBindings[indexCheck].deviceButtonNames.Count; i++)
        {

            // Set our button string to the device button in string format
            string buttonName = buttonBindings[indexCheck].deviceButtonNames[i].keyName;
            // We want to use GetAxisRaw so that we don't get a smoothed out input
            // because when we use GetAxis it gives our input a smooth out
            float buttonValue = Input.GetAxisRaw(buttonName);
            // If our Axis input is greater than our value, make return our return value and set our latest device

            if (Mathf.Abs(buttonValue) > Mathf.Abs(returnValue))
            {
                returnValue = buttonValue;
                inputDeviceCheck = buttonBindings[indexCheck].deviceButtonNames[i].device;
            }
        }

        // Send an event that our input device has changed
        if (lastInputDevice != inputDeviceCheck && OnDeviceChange != null)
        {
            OnDeviceChange(inputDeviceCheck);
        }
        lastInputDevice = inputDeviceCheck;


        // This runs on every call, so GetButton, GetButtonDown and GetButtonUp all read the state
        // from this frame's axis value.
        playerButtonData[indexCheck].SetCurrentValue(returnValue);
        return returnValue;
    }


    public static bool GetButton(Buttons button)
    {
        if (!mappingInitialized)
        {
            InitializeButtonMapping();
        }
        // The value must be stored before reading the pressed state, or the state reflects the
        // last time this button was polled.
        GetValue(button);
        int indexCheck = (int)button;
        return playerButtonData[indexCheck].GetPressed();
    }

    public static bool GetButtonDown(Buttons button)
    {
        if (!mappingInitialized)
        {
            InitializeButtonMapping();
        }
        // Press-down is only detected if this button is polled in both the release frame and the
        // press frame.
        GetValue(button);
        int indexCheck = (int)button;
        return playerButtonData[indexCheck].GetPressedDown();
    }

    public static bool GetButtonUp(Buttons button)
    {
        if (!mappingInitialized)
        {
            InitializeButtonMapping();
        }
        GetValue(button);
        int indexCheck = (int)button;
        return playerButtonData[indexCheck].GetPressedUp();
    }

    /// <summary>
    /// This function will be used for processing our movement input, and is specifically
    /// used to figure out whether we should be using mouse & keyboard, or controller
    /// </summary>
    /// <returns>The movement input.</returns>
    public static Vector2 ProcessMovementInput()
    {
        Vector2 mkMovement = Vector2.zero;
        Vector2 rawGamepadMovement = Vector2.zero;

        mkMovement.x = Input.GetAxis("k_AD");
        mkMovement.y = Input.GetAxis("k_WS");

        rawGamepadMovement.x = Input.GetAxis("x_LStick_X");
        rawGamepadMovement.y = Input.GetAxis("x_LStick_Y");
        rawGamepadMovement = FixDiagonal(rawGamepadMovement);

        // Whichever device gives the larger input is used; keyboard wins a tie, including when
        // both are zero.
        Vector2 returnValue = (mkMovement.sqrMagnitude >= rawGamepadMovement.sqrMagnitude) ?
            mkMovement : rawGamepadMovement;

        //If we are using some form of movement input, keep track of whether we are using 
        //controller or not
        if (returnValue.sqrMagnitude > .1)
        {
            if (rawGamepadMovement.sqrMagnitude > mkMovement.sqrMagnitude)
            {
                lastInputDevice = Devices.GAMEPAD;
            }
            else
            {
                lastInputDevice = Devices.KEYBOARD_MOUSE;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// This function will be used for processing our camera look input, and is specifically
    /// used to figure out whether we should be using mouse & keyboard, or controller
    /// </summary>
    /// <returns>The camera input.</returns>
    public static Vector2 ProcessCameraInput()
    {
        Vector2 mkMovement = Vector2.zero;
        Vector2 rawGamepadMovement = Vector2.zero;

        mkMovement.x = Input.GetAxis("k_Mouse_X");
        mkMovement.y = Input.GetAxis("k_Mouse_Y");

        rawGamepadMovement.x = Input.GetAxis("x_RStick_X");
        rawGamepadMovement.y = Input.GetAxis("x_RStick_Y");
        rawGamepadMovement = FixDiagonal(rawGamepadMovement);


        Vector2 returnValue = (mkMovement.sqrMagnitude >= rawGamepadMovement.sqrMagnitude) ?
            mkMovement : rawGamepadMovement;

        if (returnValue.sqrMagnitude > .1)
        {
            if (rawGamepadMovement.sqrMagnitude > mkMovement.sqrMagnitude)
            {
                lastInputDevice = Devices.GAMEPAD;
            }
            else
            {
                lastInputDevice = Devices.KEYBOARD_MOUSE;
            }
        }
        return returnValue;
    }

    #endregion

    #region Private Functions

    private static Vector2 FixDiagonal(Vector2 vec)
    {
        // Keeps the stick direction but caps the length at 1, so a diagonal of (1,1), length 1.41,
        // becomes about (0.71,0.71). A zero vector stays zero.
        return vec.normalized * Mathf.Clamp01(vec.magnitude);
    }

    private static Vector2 FixStickVector(Vector2 vec, float diagonalMagnitude, bool curveValue, float multiplyResult)
    {
        float xAbs = Mathf.Abs(vec.x);
        float yAbs = Mathf.Abs(vec.y);

        float longAxis = (xAbs > yAbs) ? xAbs : yAbs;
        float shortAxis = (xAbs < yAbs) ? xAbs : yAbs;

        if (longAxis > 0)
        {
            float inputMagnitude = vec.magnitude;
            if (inputMagnitude > 1)
            {
                inputMagnitude = 1;
            }

            // The diagonal target is never below the input's own magnitude, so the blend can't
            // shrink the vector.
            if (diagonalMagnitude < inputMagnitude)
            {
                diagonalMagnitude = inputMagnitude;
            }

            float normalPart = diagonalMagnitude * (inputMagnitude / 1f);

            float angularPart = shortAxis / longAxis;

            // Blends from the plain magnitude on an axis to diagonalMagnitude at a full diagonal.
            // With input (1,1) and diagonalMagnitude 1.41 the angular part is 1, so the result has
            // length 1.41.
            vec = vec.normalized * (inputMagnitude * (1f - angularPart) + normalPart * angularPart);

        }
        if (curveValue)
        {
            vec *= Mathf.Pow(vec.magnitude, 1f);
        }

        vec *= multiplyResult;

        return vec;
    }

    #endregion

    /// <summary>
    /// This function will check to see if any of the keys in the parameter are pressed, and 
    /// return true if that is the case
    /// </summary>
    /// <param name="keys">Keys.</param>
    public static bool GetKeysDown(KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            if (Input.GetKeyDown(key))
            {
                return true;
            }
        }
        return false;
    }
}
