/*
 * Runs a combination-lock puzzle. ActivationRoutine freezes player movement, pad and camera,
 * glides the camera to camerapos over about a second, then shows the GUI and highlights the
 * current wheel. While active, Update turns stick pushes into single steps: up and down move the
 * selection between wheels, left and right turn the selected wheel, and MENU_BACK leaves. After
 * the frame's input is handled, the wheels are compared against the decimal digits of unlockCode.
 * On a match the unlock event fires, the sound plays, and Deactivate hands control back to the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CodeLock : MonoBehaviour
{
    public EventPlay trigger;
    public EventPlay unlockEvent;
    public int unlockCode = 666;

    public CodeWheel[] wheels;
    public AudioSource unlockSound;
    public Transform camerapos;
    public Transform gui;
    public CameraControl cam;
    public MovementBiped movement;
    public VirtualGamepad pad;


    private int selectonIndex;
    private bool activated;
    private bool active;
    int lockCount { get { return this.wheels.Length; } }
    private bool up;
    private bool down;
    private bool left;
    private bool right;

    /// <summary>
    /// Wheel i must show the i-th decimal digit of unlockCode counted from the left. For 666 with
    /// three wheels, wheel 0 needs 666/100 % 10 = 6, wheel 1 needs 666/10 % 10 = 6, and wheel 2
    /// needs 666 % 10 = 6. The loop never exits early, and any single mismatch leaves the result
    /// false.
    /// </summary>
    private bool CheckLockValue()
    {
        bool unlocked = true;
        for (int i = 0; i < lockCount; i++)
        {
            int requiredCode = (unlockCode / (int)Mathf.Pow(10, lockCount - 1 - i));
            int wheelCode = requiredCode % 10;
            int wheelIndex = wheels[i].SlotIndex;
            unlocked = wheelCode == wheelIndex ? unlocked : false;
        }
        return unlocked;
    }

    private void Update()
    {
        if (!active)
            return;
        if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK))
        {
            Deactivate();
            return;
        }

        float threshold = 0.2f;

        // Each direction has a latch flag, so holding the stick past 0.2 acts only once. The flag
        // clears when the value moves back inside the threshold.
        if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_UP_DOWN) > threshold && !up)
        {
            SelectUp();
            up = true;
        }
        else if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_UP_DOWN) < threshold)
        {
            up = false;
        }
        if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_UP_DOWN) < -threshold && !down)
        {
            SelectDown();
            down = true;
        }
        else if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_UP_DOWN) > -threshold)
        {
            down = false;
        }

        if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT) > threshold && !left)
        {
            SelectLeft();
            left = true;
        }
        else if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT) < threshold)
        {
            left = false;
        }
        if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT) < -threshold && !right)
        {
            SelectRight();
            right = true;
        }
        else if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT) > -threshold)
        {
            right = false;
        }

        // This is checked on every active frame, so the lock opens as soon as the wheels show the
        // code, with no confirm press.
        if (CheckLockValue())
        {
            unlockEvent.TriggerEvent();
            if (unlockSound != null)
            {
                unlockSound.Play();
            }
            Deactivate(true);
        }
    }


    private void SelectUp()
    {
        wheels[selectonIndex].Selected(false);
        // Moves the highlight to the previous wheel, passing the range 0..lockCount-1 to
        // TUtilities.Wrap.
        selectonIndex = TUtilities.Wrap(selectonIndex - 1, 0, lockCount - 1);
        wheels[selectonIndex].Selected(true);
    }
    private void SelectDown()
    {
        wheels[selectonIndex].Selected(false);
        selectonIndex = TUtilities.Wrap(selectonIndex + 1, 0, lockCount - 1);
        wheels[selectonIndex].Selected(true);
    }
    private void SelectLeft()
    {
        // Left input turns the wheel clockwise and right input turns it counterclockwise.
        wheels[selectonIndex].TurnClockWise();
    }
    private void SelectRight()
    {
        wheels[selectonIndex].TurnCounterClockWise();
    }

    private void Deactivate(bool unlocked = false)
    {
        activated = false;
        this.active = false;

        this.EnablePlayer();

        // The trigger keeps its triggered state only on unlock; backing out with MENU_BACK sets it
        // to false.
        this.trigger.triggered = unlocked;
        gui.gameObject.SetActive(false);

        //deselect all
        foreach (var wheel in wheels)
        {
            wheel.Selected(false);
        }

    }

    private void Activate()
    {
        if (activated)
            return;
        StartCoroutine(ActivationRoutine());

    }

    private void EnablePlayer(bool enable = true)
    {
        movement.enabled = enable;
        pad.enabled = enable;
        cam.enabled = enable;
        // PlayerOccupied is the inverse of enable, so it stays true for the whole time the lock
        // has control.
        GameManager.Instance.PlayerOccupied = !enable;
    }

    private IEnumerator ActivationRoutine()
    {
        activated = true;
        EnablePlayer(false);
        var camera = cam.transform;
        Vector3 originPos = camera.position;
        Quaternion originRot = camera.rotation;
        // The loop counter doubles as the lerp factor, so the glide takes about one second at any
        // frame rate. The last step stops short of 1, so the two lines after the loop snap the
        // camera exactly onto camerapos.
        for (float duration = 0; duration < 1; duration += Time.deltaTime)
        {
            camera.position = Vector3.Lerp(originPos, camerapos.position, duration);
            camera.rotation = Quaternion.Lerp(originRot, camerapos.rotation, duration);
            yield return new WaitForEndOfFrame();
        }
        camera.position = camerapos.position;
        camera.rotation = camerapos.rotation;


        wheels[selectonIndex].Selected(true);
        gui.gameObject.SetActive(true);
        this.active = true;
    }

}
