/*
 * Runs a scripted outhouse scene as one coroutine started by HelpOuthouse. It plays nag dialogue
 * while waiting for ToiletOpened to set a shared flag. Next it waits until Mother is more than 19
 * units from the outhouse with the camera facing away, then plays the escape cutscene and waits
 * for Mother to come back within 12 units. Finally it waits for clear ground between Mother and
 * the camera, places Child there, activates it and plays the scare cutscene. Each wait is polled
 * once per frame, so the scene advances only as the player's position and view allow.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector;

public class OuthouseHelper : MonoBehaviour
{
    public GameObject FirstChild;
    public GameObject Child;
    public GameObject Mother;
    public GameObject Outhouse;
    public GameObject Door;
    public GameObject DoorRef;

    public Cutscene toiletStartScene;
    public Cutscene toiletEscapeScene;
    public Cutscene ScareScene;

    Coroutine MotherWait;
    Coroutine ChildWait;

    bool toiletOpened;
    float minRange = 4f;
    float escapeAngle = 100f;
    float scareAngle = 100f;

    public List<Transform> spawnPoint = new List<Transform>();
    float spawnCheckCD = 1.0f;

    #region PublicInterface

    void HelpOuthouse()
    {
        StartCoroutine(HelpOuthouseRoutine());
    }

    /// <summary>
    /// Sets the flag polled by the first loop; nothing clears it, so a second run of the routine
    /// would pass that loop at once.
    /// </summary>
    void ToiletOpened()
    {
        toiletOpened = true;
    }

    float MotherToiletDistance()
    {
        // Full 3D distance, so a difference in height counts too.
        return (Mother.transform.position - Outhouse.transform.position).magnitude;
    }

    #endregion

    System.Collections.IEnumerator HelpOuthouseRoutine()
    {
        float waitStarted = Time.time;
        int dialogueProgress = 0;

        // Each nag pair plays once, because dialogueProgress records which pairs have played; for
        // example, at 25 s only the first pair has been heard.
        while (!toiletOpened)
        {
            float timeWaited = Time.time - waitStarted;
            if (timeWaited > 20 && dialogueProgress < 1)
            {
                DialogueSystem.PlayDialogue("stage001_mother_in_game_012", true, false, Mother);
                DialogueSystem.PlayDialogue("stage001_espen_in_game_012", true, false, FirstChild);
                dialogueProgress = 1;
            }
            if (timeWaited > 37 && dialogueProgress < 2)
            {
                DialogueSystem.PlayDialogue("stage001_mother_in_game_013", true, false, Mother);
                DialogueSystem.PlayDialogue("stage001_espen_in_game_013", true, false, FirstChild);
                dialogueProgress = 2;
            }

            yield return new WaitForEndOfFrame();
        }

        // Cuts off any nag dialogue still playing once the toilet is opened.
        DialogueSystem.AbortDialogue(true, true, true);

        yield return new WaitForSeconds(15);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_018", false, false, Mother);
        yield return new WaitForSeconds(2.5f);
        DialogueSystem.PlayDialogue("stage001_espen_in_game_017", false, false, Child);

        waitStarted = Time.time;
        dialogueProgress = 0;
        bool readyToProceed = false;
        while (!readyToProceed)
        {
            float timeWaited = Time.time - waitStarted;
            // Dot product of the camera's forward with the direction from the outhouse to the
            // camera: positive when the camera faces away from the outhouse, and 1 when it faces
            // directly away.
            float lookAwayDot = Vector3.Dot(Camera.main.transform.forward, (Camera.main.transform.position - Outhouse.transform.position).normalized);
            bool lookingAway = lookAwayDot > 0f;
            bool farEnoughAway = MotherToiletDistance() > 19f;
            readyToProceed = farEnoughAway && lookingAway;

            // Nags only while Mother is within 19 units. Their waits suspend the loop for 12 or 13
            // seconds, and the loop then exits on readyToProceed as computed before those waits.
            if (timeWaited > 8 && dialogueProgress < 1 && !farEnoughAway)
            {
                dialogueProgress = 1;
                DialogueSystem.PlayDialogue("stage001_mother_in_game_019", false, false, Mother);
                yield return new WaitForSeconds(3f);
                DialogueSystem.PlayDialogue("stage001_espen_in_game_018", false, false, Child);
                yield return new WaitForSeconds(9f);
            }
            if (timeWaited > 20 && dialogueProgress < 2 && !farEnoughAway)
            {
                dialogueProgress = 2;
                DialogueSystem.PlayDialogue("stage001_espen_in_game_019", false, false, Child);
                yield return new WaitForSeconds(4f);
                DialogueSystem.PlayDialogue("stage001_mother_in_game_020", false, false, Mother);
                yield return new WaitForSeconds(9f);
            }

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1f);

        toiletEscapeScene.Play();
        UnfabricManager.PlayEvent("DoorCreakOpen", Outhouse);

        yield return new WaitForSeconds(1.5f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_021", false, false, Mother);
        yield return new WaitForSeconds(3f);

        // Waiting for Mom to come back close enough
        readyToProceed = false;
        while (!readyToProceed)
        {
            // This 12-unit threshold is tighter than the 19 units needed to leave, so Mother must
            // walk back toward the outhouse.
            readyToProceed = MotherToiletDistance() < 12f;
            yield return new WaitForEndOfFrame();
        }

        DialogueSystem.PlayDialogue("stage001_mother_in_game_022", false, false, Mother);
        UnfabricManager.PlayEvent("EspenToiletMusic", null);
        yield return new WaitForSeconds(6f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_023", false, false, Mother);
        yield return new WaitForSeconds(6f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_024", false, false, Mother);
        yield return new WaitForSeconds(4f);

        readyToProceed = false;
        RaycastHit rayHit = new RaycastHit();
        while (!readyToProceed)
        {
                // Check that Mom is looking away from the camera
                Vector3 cameraForward = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
                // A dot above 0.6 means Mother's forward is within about 53 degrees of the
                // flattened camera forward, so her back is toward the camera.
                if (Vector3.Dot(cameraForward, Mother.transform.forward) > 0.6f)
                { 
                    float sphereSize = 0.6f;
                    // The cast starts 0.6 units ahead of a point one unit above Mother's position
                    // and sweeps 4.6 units back toward the camera, so a miss means nothing on a
                    // stopping layer lies within 4 units on the camera side.
                    Vector3 sphereStartPos = Mother.transform.position + Vector3.up + cameraForward * sphereSize;
                    float distance = 4f;
                    if (!Physics.SphereCast(sphereStartPos, sphereSize, -cameraForward, out rayHit, distance + sphereSize, LayersAndTags.AllStoppingLayers_Mask))
                    {
                        // Check that there is ground behind Mom to put ghost child on from camera's point of view
                        if (Physics.Raycast(Mother.transform.position + Vector3.up - cameraForward * distance, Vector3.down, out rayHit, 1.5f, LayersAndTags.AllWalkableLayers_Mask))
                        {
                            // Ground found 4 units toward the camera, up to 1.5 units down,
                            // becomes Child's spot, and Child is turned to face Mother.
                            readyToProceed = true;
                            Child.transform.position = rayHit.point;
                            Child.transform.LookAt(Mother.transform);
                        }
                    }
                }
            yield return new WaitForEndOfFrame();
        }

        // Child is shown only after being placed, so it appears directly at the chosen spot.
        Child.SetActive(true);
        ScareScene.Play();
    }
}
