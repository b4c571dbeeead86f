/*
 * Plays a list of audio clips as dialogue, one after another, while the TriggerActor object stays
 * inside this object's trigger. The first entry starts a single looping coroutine. Leaving only
 * clears inZone, which the loop checks before each clip, so on re-entry playback resumes at the
 * next clip rather than restarting the list.
 */
using UnityEngine;
using System.Collections;

public class PlayDialogueOnStay : MonoBehaviour {
    public Transform TriggerActor;
    public Transform Dialoguetarget;
    public float silenceDelay = 0;

    public AudioClip[] audioList;
    int index = 0;
    bool inZone = false;
    Coroutine executionRoutine;

    IEnumerator Execute() {
        while(true) {
            // Outside the zone the loop waits one frame at a time and does not advance index.
            if(!inZone) { 
                yield return new WaitForEndOfFrame();
            } else {
                // The routine ends for good at the end of the list or at a null clip, and it is
                // not started again because executionRoutine stays set.
                if (audioList == null) yield break;
                if (audioList.Length-1 < index) yield break;

                AudioClip audio = audioList[index];
                if (audio == null) yield break;

                DialogueSystem.PlayDialogue(audio.name,false, false, Dialoguetarget.gameObject);

                // The next clip waits for this clip's length plus silenceDelay. For example, a 3 s
                // clip with silenceDelay 1 waits 4 s.
                float delay = silenceDelay + audioList[index].length;
                index++;
                yield return new WaitForSeconds(delay);
            }
        }
    }

    void OnTriggerEnter(Collider col) {
        if (col.gameObject != TriggerActor.gameObject) return;
        if (executionRoutine == null) executionRoutine = StartCoroutine(Execute());
        inZone = true;
    }

    void OnTriggerExit(Collider col) {
        if (col.gameObject != TriggerActor.gameObject) return;
        inZone = false;
    }
}
