/*
 * Runs a repeated-press scene. Each interact press fires Pump on every actor Animator, and after a
 * random idle time the actors play a Variation instead. Input locks after each press or variation
 * and reopens when the static AnimStateHelper.OnAnimStarted event reports that state and the
 * state's length has elapsed. After enough presses plus idle time a quit prompt fades in.
 * Confirming it plays the end cutscene and fades the music once any dialogue line has finished.
 * OnGUI draws both prompts at the screen positions of two world anchors.
 */
using UnityEngine;
using System.Collections;
using CinemaDirector;

public class RessurectionAttempt : MonoBehaviour {

	public int buttonPress;
	public int hammerinterval = 12;

	public Animator[] actors;
	public Cutscene RessurectionEndCutscene;
	public int fontSize = 20;
	public Transform RessurectButtonLocation;
	public Transform QuitButtonLocation;

	[SerializeField] float variationMax = 25f;
	[SerializeField] float variationMin = 13f;
	[SerializeField] float idleToEnd = 10f;
	[SerializeField] int minAttempts = 10;
	int triggersToBlack = 20;
	bool canInteract = true;
	/// <summary>
	/// Only the first Pump or Variation state start in a locked period schedules the reopening.
	/// canInteract is the flag that Update and OnGUI read.
	/// </summary>
	bool _internalReady = true;

	public AudioSource revivalMusic;

	public Texture2D buttonRessurectTexGamepad;
	public Texture2D buttonRessurectTexKeyboard;
	public Texture2D buttonLeaveTexGamepad;
	public Texture2D buttonLeaveTexKeyboard;

	float variation = 15f;
	public Font font;
	public TextAnchor txtAnchor;
	GUIStyle textStyle;
	int triggerCount;

	const string pumpTrigger = "Pump";
	const string variationTrigger = "Variation";
	
	/// <summary>
	/// canEnd unlocks the quit prompt, canEndRead records the quit press, ended stops Update, and
	/// talking is true while a dialogue line plays.
	/// </summary>
	bool canEnd, canEndRead, ended, talking;
	float elapsed, canEndElapsed;

	void OnEnable() {
		// The handler is removed in OnDisable, so a disabled component stops receiving the static
		// event.
		AnimStateHelper.OnAnimStarted += AnimStateHelper_OnAnimStarted;
	}

	void OnDisable() {
		AnimStateHelper.OnAnimStarted -= AnimStateHelper_OnAnimStarted;
	}

	IEnumerator EnableInteraction(float duration) {
		yield return new WaitForSeconds(duration);
		// Both flags reopen together, allowing the next press and the next animation callback.
		_internalReady = canInteract = true;
	}

	void Awake () {
		textStyle = new GUIStyle();
		textStyle.font = font;
		textStyle.alignment = TextAnchor.MiddleLeft;
		textStyle.wordWrap = false;
	}

	void OnGUI() {
		Color originalGUIColor = GUI.color;
		// The press prompt is hidden once quitting has been chosen.
		if(canInteract && !canEndRead) {
			Vector3 buttonScreen = Camera.main.WorldToScreenPoint(RessurectButtonLocation.position);
			Vector3 distanceVector = Camera.main.transform.position - RessurectButtonLocation.position;
			// The icon grows as the camera approaches. At 6 units or more scale is 0.6, at 5 units
			// it is 0.7, and at 2 units or less it is 1.0.
			float scale = 0.6f + Mathf.Clamp((6f - distanceVector.magnitude) * 0.1f, 0, 0.4f);
			// The side is 7% of the screen height. At 1080 pixels and scale 1.0 this is 75.6,
			// drawn as 75 pixels with a font size of 22.
			float textureWidth = (Screen.height * (7f/100f)) * scale;

			// WorldToScreenPoint measures y from the bottom while GUI rects measure it from the
			// top, hence Screen.height minus y. The rect is centred on the anchor.
			Rect buttonRect = new Rect((int)(buttonScreen.x - (textureWidth * 0.5f)), (int)(Screen.height - buttonScreen.y - (textureWidth * 0.5f)), (int)textureWidth, (int)textureWidth);
			GUI.color = new Color(1,1,1,1);
			if(PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD) {
				GUI.DrawTexture(buttonRect, buttonRessurectTexGamepad, ScaleMode.ScaleToFit, true);
			} else {
				GUI.DrawTexture(buttonRect, buttonRessurectTexKeyboard, ScaleMode.ScaleToFit, true);
			}

			textStyle.fontSize = (int)(textureWidth * 0.3f);
			textStyle.normal.textColor = GUI.color;
			Rect textRect = new Rect(buttonRect.x + buttonRect.width, buttonRect.y, 1000, buttonRect.height);
			GUI.Label(textRect, InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.SAVE_ESPEN), textStyle);
		}

		if(canEnd && !canEndRead) {

			Vector3 buttonScreen = Camera.main.WorldToScreenPoint(QuitButtonLocation.position);
			Vector3 distanceVector = Camera.main.transform.position - QuitButtonLocation.position;
			float scale = 0.6f + Mathf.Clamp((6f - distanceVector.magnitude) * 0.1f, 0, 0.4f);
			float textureWidth = (Screen.height * (7f/100f)) * scale;
			
			Rect buttonRect = new Rect((int)(buttonScreen.x - (textureWidth * 0.5f)), (int)(Screen.height - buttonScreen.y - (textureWidth * 0.5f)), (int)textureWidth, (int)textureWidth);
			// Alpha is canEndElapsed times 0.5, so the quit prompt reaches full opacity about 2 s
			// after canEnd turns on.
			GUI.color = new Color(1,1,1, canEndElapsed * 0.5f);
			if(PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD) {
				GUI.DrawTexture(buttonRect, buttonLeaveTexGamepad, ScaleMode.ScaleToFit, true);
			} else {
				GUI.DrawTexture(buttonRect, buttonLeaveTexKeyboard, ScaleMode.ScaleToFit, true);
			}

			textStyle.fontSize = (int)(textureWidth * 0.3f);
			textStyle.normal.textColor = GUI.color;
			Rect textRect = new Rect(buttonRect.x + buttonRect.width, buttonRect.y, 1000, buttonRect.height);
			GUI.Label(textRect, InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.ACCEPT), textStyle);
		}
		GUI.color = originalGUIColor;
	}

	void AnimStateHelper_OnAnimStarted(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, string identifier) {
		if(!_internalReady) return;
		if(identifier == pumpTrigger || identifier == variationTrigger) {
			// The re-enable waits out the started state's full length.
			StartCoroutine(EnableInteraction(stateInfo.length));
			_internalReady = false;
		}
		Debug.Log("Length: " + stateInfo.length + " Name: " + stateInfo.fullPathHash + " I: " + identifier);
	}

	void Update () {
		if(ended) return;

		// Quitting unlocks after minAttempts presses once over idleToEnd seconds have passed since
		// the last variation.
		if(buttonPress >= minAttempts && elapsed > idleToEnd) {
			canEnd = true;
		}

		// elapsed advances only while input is open and is reset by Variation, not by Pump.
		if(canInteract) {
			elapsed += Time.deltaTime;
			// After quit was pressed, the scene ends on the first frame where input is open and no
			// dialogue line is playing.
			if(canEndRead && !talking && canInteract) {
				EndScene();
				return;
			}
			if(PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT)) {
				Pump();
				return;
			} else if(elapsed > variation) {
				Variation();
				return;
			}
		} 
		// This check sits outside the canInteract branch, so quitting can be chosen while input is
		// locked, unless Pump or Variation returned earlier this frame.
		if(canEnd && PlayerInput.GetButtonDown(PlayerInput.Buttons.JOURNAL_QUIT)) {
			canEndRead = true;
			return;
		}else if(canEnd) {
			canEndElapsed += Time.deltaTime;
		}
	}

	void Pump() {
		foreach(Animator anim in actors) {
			anim.SetTrigger(pumpTrigger);

			// The check runs before buttonPress increments. With hammerinterval 12, the 13th, 25th
			// and 37th presses get Index 3, and the others get a random 0 to 2.
			if(buttonPress % hammerinterval == 0 && buttonPress > 0) {
				anim.SetInteger("Index", 3);
			} else {
				anim.SetInteger("Index", Random.Range(0,3));
			}
		}
		buttonPress++;
		// Input stays locked until the Pump state start reopens it via EnableInteraction.
		canInteract = false;

		if(!talking) {
			// Each line plays once, in order: the first after the 15th press and the second after
			// the 29th. A line is skipped while another is still playing and is tried again on
			// later presses.
			if(buttonPress > 14 && dialogueProgress == 0) {
				DialogueSystem.PlayDialogue("stage501_mother_in_game_014", false, false, actors[0].gameObject, OnDialogueEnd, 1f);
				talking = true;
				dialogueProgress = 1;
			}
			if(buttonPress > 28 && dialogueProgress == 1) {
				DialogueSystem.PlayDialogue("stage501_mother_in_game_015", false, false, actors[0].gameObject, OnDialogueEnd, 1f);
				talking = true;
				dialogueProgress = 2;
			}
		}
	}

	void Variation() {
		elapsed = 0;
		// The float overload is used here, so the next variation time lies between 13 and 26 s
		// with the default fields.
		variation = Random.Range(variationMin, variationMax + 1);
		canInteract = false;
		foreach(Animator anim in actors) {
			anim.SetInteger("Index", 1);
			anim.SetTrigger(variationTrigger);
		}
	}

	void OnDialogueEnd() {
		talking = false;
	}

	int dialogueProgress = 0;

	void TriggerFade() {
		triggerCount++;
		// Integer division keeps blackness at 0, and the colour clear, until the 20th call, when
		// it becomes 1 and the scene ends.
		int blackness = triggerCount / triggersToBlack;
		GetTexture().color = Color.Lerp(Color.clear, Color.black, blackness);
		if(triggerCount == triggersToBlack) {
			EndScene();
		}
	}

	void EndScene() {
		RessurectionEndCutscene.Play();
		// Setting ended makes Update return immediately from now on.
		ended = true;
		if (revivalMusic != null)
		{
			StartCoroutine(FadeOutMusic());
		}
	}

	GUITexture guiTexture;
	/// <summary>
	/// The full-screen texture is added on first use, disabled, with a clear colour and a 1 by 1
	/// texture.
	/// </summary>
	GUITexture GetTexture() {
		if(guiTexture == null) {
			guiTexture = gameObject.AddComponent<GUITexture>();
			gameObject.transform.position = Vector3.zero;
			gameObject.transform.localScale = new Vector3(100,100,100);
			guiTexture.texture = new Texture2D(1,1);
			guiTexture.enabled = false;
			guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
			guiTexture.color = Color.clear;
		}
		return guiTexture;
	}
	
	IEnumerator FadeOutMusic()
	{
		float startTime  = Time.time;
		float startVolume = revivalMusic.volume;
		float fadeDuration = 18.0f;
		while(true)
		{
			// The fade is linear over 18 s, so at 9 s the volume is half the starting value. The
			// source stops once it reaches zero.
			float progress = Mathf.Clamp01((Time.time-startTime)/fadeDuration);
			revivalMusic.volume = startVolume * (1f-progress);
			if(progress >= 1f) break;
			yield return null;
		}
		revivalMusic.Stop();
	}
}
