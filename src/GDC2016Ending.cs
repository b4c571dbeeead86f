/*
 * Runs a one-time ending sequence when a Player-tagged collider enters this trigger. It takes the
 * camera from CameraControl, plays the voiceover and turns on the flashlight. Each frame it then
 * moves the camera toward goalTransform over 18 s, slides the look-at target onto the jacket over
 * 1 s, and turns the camera toward the jacket before easing it into the goal rotation. When the
 * move ends it waits 5 s and loads checkpoint 20.
 */
using System.Collections;
using UnityEngine;

public class GDC2016Ending : MonoBehaviour
{
	public CameraControl cameraObject;	
    public Transform goalTransform;
	public AudioSource voiceover;
	public Texture2D endScreen;
    public GameObject lookAtTarget;
    public Transform jacket;
    /// <summary>
    /// Set before the coroutine starts, so a later entry by the player cannot start a second copy
    /// of the sequence.
    /// </summary>
    bool triggered;

    void OnTriggerEnter(Collider col)
    {
        if (col.transform.tag == "Player" && !triggered)
        {
            triggered = true;
            StartCoroutine(Ending());
        }
    }

    IEnumerator Ending()
    {
        float startTime = Time.time;
        Vector3 startPos = cameraObject.transform.position;
        Quaternion startRot = cameraObject.transform.rotation;
        // Disabled so CameraControl does not overwrite the position and rotation this coroutine
        // writes each frame.
        cameraObject.enabled = false;

        voiceover.Play();
        FindObjectOfType<Flashlight>().TurnOn(true, true);
        Vector3 startLAT = lookAtTarget.transform.position;

        while (true)
        {
            float posProgress = Mathf.Clamp01((Time.time - startTime) / 18f);

            // SmoothStep is applied only from the halfway point, at 9 s, so the first half of the
            // move follows the raw linear progress.
            if (posProgress >= 0.5f)
            {
                posProgress = TUtilities.SmoothStep(posProgress);
            }

            float flProgress = Mathf.Clamp01((Time.time - startTime) / 1f);
            flProgress = TUtilities.SmoothStep(flProgress);
            float rotProgress1 = Mathf.Clamp01((Time.time - startTime) / 2f);
            rotProgress1 = TUtilities.SmoothStep(rotProgress1);
            float rotProgress2 = Mathf.Clamp01((Time.time - (startTime+3f)) / 15f);
            rotProgress2 = TUtilities.SmoothStep(rotProgress2);

            cameraObject.transform.position = Vector3.Lerp(startPos, goalTransform.position, posProgress);
            lookAtTarget.transform.position = Vector3.Lerp(startLAT, jacket.position, flProgress);
            // rotProgress2 stays 0 until 3 s, so for the first 3 s the camera turns from its start
            // rotation to face the jacket, finishing at 2 s. From 3 s to 18 s it blends from that
            // facing to goalTransform's rotation. Both facings are measured from startPos.
            if (rotProgress2 <= 0f)
            {
                cameraObject.transform.rotation = Quaternion.Lerp(startRot, Quaternion.LookRotation(jacket.position - startPos), rotProgress1);
            }
            else
            {
                cameraObject.transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(jacket.position - startPos), goalTransform.rotation, rotProgress2);
            }

            // Leaves the loop once the 18 s position blend reaches 1.
            if (posProgress >= 1f)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(5f);

        SceneHandler.LoadCheckPoint(20, true);
    }

}
