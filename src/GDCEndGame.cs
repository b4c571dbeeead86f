/*
 * Registers two overlays with OverlayImages at Awake. EndGame then fades overlays in a timed
 * sequence: the first overlay in the shared list at once, the first texture after 14 s and the
 * second after 7 more. After that, any key sets the main menu and loads the splash screen for the
 * saved current checkpoint.
 */
using System.Collections;
using UnityEngine;

public class GDCEndGame : MonoBehaviour {

    public Texture2D TTWTex;
    private OverlayImages.Overlay TTWOverlay;
    public Texture2D TBCTex;
    private OverlayImages.Overlay TBCOverlay;

    public void Awake()
    {
        TTWOverlay = new OverlayImages.Overlay();
        TTWOverlay.tex = TTWTex;
        OverlayImages.Instance.allOverlays.Add(TTWOverlay);

        TBCOverlay = new OverlayImages.Overlay();
        TBCOverlay.tex = TBCTex;
        OverlayImages.Instance.allOverlays.Add(TBCOverlay);
    }

    public void EndGame()
    {
        StartCoroutine(EndGameCoroutine());
    }

    public IEnumerator EndGameCoroutine()
    {
        // This acts on whichever overlay sits first in the shared list, which need not be one of
        // the two added here.
        OverlayImages.Instance.allOverlays[0].Fade(1f, 1f);

        yield return new WaitForSeconds(14f);
        TTWOverlay.Fade(1f, 1f);

        yield return new WaitForSeconds(7f);
        TBCOverlay.Fade(1f, 2f);

        // Waits for any key, then goes back to the main menu of the saved checkpoint.
        while (true)
        {
            if (Input.anyKeyDown)
            {
                Menu.MenuType = Menu.MenuTypes.Main;
                SceneHandler.LoadSplashscreen(SaveManager.ReadSaveFile().Current);
                yield break;
            }

            // Yielding null checks for a key press once per frame.
            yield return null;
        }
    }
}
