/*
 * Starts the BlackFire sound event when the flame wall wakes; Deactivate turns off its child
 * collider, stops its particles and stops that event.
 */
using UnityEngine;

public class FlameWall : MonoBehaviour 
{

	private ParticleSystem Particle;
	private Collider Collider;

	void Awake() {
		 Particle = GetComponentInChildren<ParticleSystem>();
		 Collider = GetComponentInChildren<Collider>();
		UnfabricManager.PlayEvent("BlackFire", gameObject);
	}

	private void Deactivate() {
		Collider.enabled = false;
		Particle.Stop();
		UnfabricManager.StopEvent("BlackFire", gameObject);

	}
}
