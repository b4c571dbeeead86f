/*
 * Represents one rotating digit wheel. SlotIndex is the current slot out of SlotCount, and
 * SetIndex animates the local Z angle to index * (360 / SlotCount) degrees over TurnSpeed seconds,
 * mirroring the angle into value. Selected switches the glow on the attached ItemGlow. Start
 * places the wheel on its initial slot instantly and without sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CodeWheel : MonoBehaviour
{
    public float TurnSpeed = 0.2f;

    public int SlotCount;

    public int SlotIndex;

    public AudioSource turnSound;

    public float value;

    private float startPitch;
    private ItemGlow ItemGlow;



    void Awake()
    {
        this.ItemGlow = this.GetComponent<ItemGlow>();
        // turnSound must be assigned here, because its pitch is read without a null check.
        this.startPitch = this.turnSound.pitch;
    }

    // Use this for initialization
    void Start()
    {
        this.SetIndex(this.SlotIndex, true);
        this.ItemGlow.GlowOff();
    }

    public void Selected(bool selected)
    {
        if (selected)
        {
            this.ItemGlow.GlowOn();
        }
        else
        {
            this.ItemGlow.GlowOff();
        }
    }
    public void TurnCounterClockWise()
    {
        this.SetIndex(this.SlotIndex - 1);
    }
    public void TurnClockWise()
    {
        this.SetIndex(this.SlotIndex + 1);
    }

    private Coroutine animationRoutine;

    private void SetIndex(int index, bool instant = false)
    {
        // A turn requested while an animation is running is dropped, not queued.
        if (animating)
            return;
        // Integer division sets the slot angle, so with SlotCount 10 each slot is 36 degrees.
        // TargetDegree comes from the index before it goes through TUtilities.Wrap, so turning up
        // from slot 9 animates from 324 to 360 degrees.
        int previousDegree = this.SlotIndex * (360 / this.SlotCount);
        int TargetDegree = index * (360 / this.SlotCount);
        this.SlotIndex = TUtilities.Wrap(index, 0, this.SlotCount - 1);
        float time = instant ? 0 : TurnSpeed;
        if (animationRoutine != null)
            StopCoroutine(animationRoutine);
        animationRoutine = this.StartCoroutine(this.AnimateToDegree(time, previousDegree, TargetDegree, instant));
    }

    private bool animating;

    private IEnumerator AnimateToDegree(float time, float from, float to, bool instant)
    {
        if (turnSound != null && !instant)
        {
            turnSound.pitch = this.startPitch + UnityEngine.Random.Range(-0.1f, 0.1f);
            turnSound.Play();
        }
        animating = true;
        // An instant call has time 0, which skips the loop and jumps straight to the final angle.
        for (float duration = 0; duration < time; duration += Time.deltaTime)
        {
            float t = duration / time;
            float val = Mathf.Lerp(from, to, t);
            value = val;
            this.transform.localEulerAngles = new Vector3(-90, 0, val);
            yield return new WaitForEndOfFrame();
        }
        value = to;
        this.transform.localEulerAngles = new Vector3(-90, 0, to);

        animating = false;
    }
}
