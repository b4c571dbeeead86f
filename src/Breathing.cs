/*
 * Plays a looping breathing sound event on this character and swaps between a walking and a
 * running variant as a tiredness meter fills while sprinting and drains otherwise. OnEnable and
 * OnDisable start and stop the event only when UnfabricManager.ManagerInScene is true. Update also
 * stops it while dialogue plays at this object or the player is occupied, and restarts it
 * afterwards. isBreathing and breathName record what is playing, so each stop call targets the
 * event that was started.
 */
using UnityEngine;

public class Breathing : MonoBehaviour {
	private Character character;

	/// <summary>
	/// Stays in 0..1. It rises at 1/timeToMaxTired per second while sprinting and falls at
	/// 1/timeToNoTired otherwise, so 2 seconds of sprinting reach 0.2 and draining from 0.2 takes 1
	/// second.
	/// </summary>
	private float tiredMeter;

	private bool tiredBreathing;
	private bool isBreathing;

	private float timeToMaxTired = 10f;
	private float timeToNoTired = 5f;

	private string breathName = string.Empty;
    
    // Use this for initialization
    private void Awake ()
	{
		character = GetComponent<Character>();
		breathName = "WalkingBreath";
	}

    private void OnEnable() {
        if (UnfabricManager.ManagerInScene)
        {
            StartBreathing();
        }
    }

    private void OnDisable() {
    if (UnfabricManager.ManagerInScene)
    {
        StopBreathing();
    }
    }

	// Update is called once per frame
	void Update () 
	{
	    bool breathing = DialogueSystem.Instance.currentlyPlaying.Find(x => x.location == gameObject) == null;
	    breathing &= !GameManager.Instance.PlayerOccupied;

        if (isBreathing && !breathing)
        {
            isBreathing = false;
            UnfabricManager.StopEvent(breathName, gameObject);
        }

        if (!isBreathing)
        {
            if (!breathing)
            {
                return;
            }

            isBreathing = true;
            UnfabricManager.PlayEvent(breathName, gameObject);
        }

        if (isBreathing)
        { 
            bool sprinting = character.Movement.outputInfo.sprintAmount > 0.2f;
            bool crouching = character.Movement.outputInfo.crouchAmount > 0.2f;

            if (sprinting)
		    {
			    tiredMeter = Mathf.Clamp01(tiredMeter + Time.deltaTime*(1f/timeToMaxTired));
            }
		    else
		    {
			    tiredMeter = Mathf.Clamp01(tiredMeter - Time.deltaTime*(1f/timeToNoTired));
            }

		    // Switching on above 0.2 but off only below 0.01 keeps the running breath until the
		    // meter is almost empty.
		    if (!tiredBreathing && tiredMeter > 0.2f)
		    {
			    tiredBreathing = true;
		    }

		    if (tiredBreathing && tiredMeter < 0.01f)
		    {
			    tiredBreathing = false;
		    }

		    string eventToPlay = string.Empty;

		    if (tiredBreathing)
		    {
			    eventToPlay += "Running";
		    }
		    else
		    {
			    eventToPlay += "Walking";
		    }

		    eventToPlay += "Breath";

		    if (eventToPlay != breathName)
		    {
			    UnfabricManager.PlayEvent(eventToPlay,gameObject);
			    UnfabricManager.StopEvent(breathName,gameObject);
		    }

		    breathName = eventToPlay;
        }

	}

    private void StartBreathing()
    {
        if (!isBreathing)
        {
            isBreathing = true;
            UnfabricManager.PlayEvent(breathName, gameObject);
        }
    }

    private void StopBreathing()
    {
        if (isBreathing)
        {
            isBreathing = false;
            UnfabricManager.StopEvent(breathName, gameObject);
        }
    }
}
