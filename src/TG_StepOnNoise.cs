/*
 * Plays a branch-snapping sound when something enters this trigger, unless the cooldown is running
 * or the entrant is crouched more than halfway; only a player also registers a sound for AI
 * hearing.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TG_StepOnNoise : MonoBehaviour
{
	private float lastSteppedOn;
	public float noiseCooldown = 5;
	
	void OnTriggerEnter( Collider col )
	{
		if (Time.time > lastSteppedOn + noiseCooldown) {
			MovementBiped movementBiped = col.gameObject.GetComponent<MovementBiped>();
			if (movementBiped != null && movementBiped.outputInfo.crouchAmount > 0.5f) {
				return;
			}
			StepOn(col.gameObject);
		}
	}
	
	public void StepOn(GameObject stepper) {
		UnfabricManager.PlayEvent("StepOnBranch", gameObject );
		if (stepper.layer == LayersAndTags.Player_Layer) {
			AIHearingSystem.RegisterSound( new AISound( gameObject, 60, 0.2f ) );
		}
		// The cooldown restarts from StepOn, so calling it directly also resets it.
		lastSteppedOn = Time.time;
	}
}
