/*
 * Switches menu panels: opening one plays a swap sound, then at frame end activates the target,
 * selects its FirstSelectedObject and hides the calling panel. Panels with a Parent return to it
 * on menu-back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BasePanel : MonoBehaviour {

    public AudioSource SwapSource;
    public BasePanel Parent;

    public GameObject FirstSelectedObject;

    private readonly List<KeyCode> exitMenuKeys = new List<KeyCode>() {escapeCode, Bbutton};
    private static KeyCode escapeCode = KeyCode.Escape;
    private static KeyCode Bbutton = KeyCode.JoystickButton1;  

    protected virtual void Update() {
        if(Parent != null && PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK) ) {
			OpenPanel(Parent);
		}
    }

    public void OpenPanel(BasePanel panel) {
        if(panel == null) {
            return;
        }
        SwapSource.Play();
        StartCoroutine(SetSelected(panel));
    }

    IEnumerator SetSelected(BasePanel panel) {
       yield return new WaitForEndOfFrame();
        panel.gameObject.SetActive(true);
        // Clearing first forces a fresh selection, since re-selecting the already selected object
        // is ignored.
        if (!EventSystem.current.alreadySelecting) {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(panel.FirstSelectedObject);
        }else {
            Debug.Log("Wai? This is should never happen. Good for you son!");
        }
        
        // A panel reopening itself stays active instead of hiding.
        if(panel.gameObject != this.gameObject) {
            this.gameObject.SetActive(false);
        }
    }

   
}
