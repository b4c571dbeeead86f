/*
 * Registers a to-be-continued overlay at Start. TriggerEvent disables the listed objects, waits
 * until no dialogue is playing, and fades the overlay in. After that it waits for any key, clears
 * the tape graveyard and loads checkpoint 30.
 */
using System.Collections;
using UnityEngine;

public class OctoberPreviewEnd : MonoBehaviour
{
    public GameObject[] objectsToDisable;
    public Texture2D tbcTexture;
    OverlayImages.Overlay tbcOverlay;

    void Start()
    {
        tbcOverlay = new OverlayImages.Overlay();
        tbcOverlay.tex = tbcTexture;
        OverlayImages.Instance.allOverlays.Add(tbcOverlay);
    }

    void TriggerEvent()
    {
        StartCoroutine(PreviewEndRoutine());
    }

    IEnumerator PreviewEndRoutine()
    {
        foreach (GameObject g in objectsToDisable)
        {
            g.SetActive(false);
        }

        while (DialogueSystem.Instance.currentlyPlaying.Count > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        tbcOverlay.Fade(1f, 1f);
        // A key pressed during this first second is ignored, because the key check only starts
        // afterwards.
        yield return new WaitForSeconds(1f);

        while(!Input.anyKeyDown)
        {
            yield return null;
        }

        DialogueSystem.TapeGraveyard.Clear();
        SceneHandler.LoadCheckPoint(30, true);
    }
}
