/*
 * Drives a wolf that burns under the player's light. Each frame Update turns torch (sun) and
 * flashlight (moon) exposure into a target rate, moves the onFireness meter, derives the OnFire
 * flag with hysteresis, and drives emission, particles and burn sounds from it. Awake builds and
 * starts the WolfFSM machine, whose transitions read OnFire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* Wolf
 * 
 * Wolves are predators which can hunt the player based on a few discoverable conditions
 * 
 */
/// <summary>
/// Wolves are predators which can hunt the player based on a few discoverable conditions
/// </summary>
public class Wolf : Character {
    //INSPECTOR VARIABLES/////////////////////////////
    public bool SensitiveToSun = true;
    public bool SensitiveToMoon = true;

    public float AttackRange = 3;
    public float AggresiveRange = 10;

    public Renderer wolfRenderer;
    public List<ParticleSystem> particles;
    public List<Transform> hidingSpots;
    public List<Transform> waitingSpots;

    public RootMotion.FinalIK.LookAtIK lookIK;

    public Wolf brother;
    //////////////////////////////////////////////////

    //Components
    protected FSMMachine fsm;
    public Animator Animator { get; private set; }

    bool canRoll = true;

    //Onfire stuff
    float onFireness;
    public AIFlag OnFire = new AIFlag();

    protected override void Awake() {
        base.Awake();
        
        AlwaysStayOnGrid = true;

        // The emission keyword is enabled once here so the per frame _EmissionColor writes take
        // effect. This changes the shared material; each wolf's own copy, made at its first write, keeps it.
        wolfRenderer.sharedMaterial.EnableKeyword("_EMISSION");

        Animator = GetComponentInChildren<Animator>();

        fsm = WolfFSM.CreateWolfMachine(this);
        fsm.StartMachine();
    }

    protected override void Update() {
        base.Update();

		Vector3 targetDirection = PlayerCharacter.transform.position - transform.position;
		float actualDistance = targetDirection.magnitude;
		
		//SUN
		float onFireMeterTarget = 0;
        // Counts only while the player is huntable; each clamped source adds up to 1, so the
        // target peaks at 2.
        if (SensitiveToSun && playerIsHuntable.IsTrue)
        {
            float sunTarget = 0;

            if (PlayerCharacter.Torch != null) {
                sunTarget = PlayerCharacter.Torch.BurnAmount(gameObject);
            }

            onFireMeterTarget += Mathf.Clamp01(sunTarget);
        }

        //MOON
        if (SensitiveToMoon && playerIsHuntable.IsTrue) {
            float moonTarget = 0;

            float moonRange = 25;
            if (PlayerCharacter.Flashlight != null && actualDistance < moonRange && PlayerCharacter.Flashlight.ShiningOnObject(transform.position + Vector3.up)) {
                Vector3 lookDirCopy = PlayerCharacter.transform.position - transform.position;
                
                //Proximity
                float proximity = (moonRange - lookDirCopy.magnitude) / moonRange;
                moonTarget = proximity;
            }

            onFireMeterTarget += Mathf.Clamp01(moonTarget);
        }

        //Get fire level from sun and moon
		if (onFireMeterTarget > 0.1f) {
			// The meter rises at the target rate per second, so a target of 0.6 lifts it from 0 to
			// the 0.8 ignition point in about 1.3 s. At 0.1 or below it decays at 0.1/s while
			// burning and 0.25/s otherwise.
			onFireness = Mathf.Clamp01(onFireness + Time.deltaTime * onFireMeterTarget);
		} else {
			onFireness = Mathf.Clamp01(onFireness - Time.deltaTime * (OnFire.IsTrue ? 0.1f : 0.25f));
		}
		
		bool OnFireWasTrue = OnFire.IsTrue;
		// Hysteresis: the flag turns on above 0.8 but stays on until the meter drops to 0.4 or
		// below.
		OnFire.IsTrue = OnFire.IsTrue ? onFireness > 0.4f : onFireness > 0.8f;
		
		//Handle the fire visuals
		Color emissionColor = Color.white * (onFireness * onFireness * 1.2f);
		// Glow grows with the square of the meter, so 0.5 gives 0.25 × 1.2 = 0.3 white.
		wolfRenderer.material.SetColor("_EmissionColor", emissionColor);
		DynamicGI.SetEmissive(wolfRenderer, emissionColor);

		foreach (ParticleSystem ps in particles) {
			// Particles start above 0.7 and stop below it; at exactly 0.7 they keep their current
			// state.
			if (!ps.isPlaying && onFireness > 0.7f) {
				ps.Play();
			} else if (ps.isPlaying && onFireness < 0.7f) {
				ps.Stop();
			}
		}
		
		//Handle sounds
		if (OnFire.IsTrue && !OnFireWasTrue) {
			// Sounds start and stop only when OnFire changes, and a wolf sensitive to both uses
			// the ice event.
			if (SensitiveToMoon) {
				UnfabricManager.PlayEvent("WolfBurnIce", gameObject);
			} else if (SensitiveToSun) {
				UnfabricManager.PlayEvent("WolfBurnFire", gameObject);
			}
		} else if (!OnFire.IsTrue && OnFireWasTrue) {
			if (SensitiveToMoon) {
				UnfabricManager.StopEvent("WolfBurnIce", gameObject);
			} else if (SensitiveToSun) {
				UnfabricManager.StopEvent("WolfBurnFire", gameObject);
			}
		}
    }

    public void Roll(float t = 3) {
        if (canRoll) {
            StartCoroutine(RollRoutine(t));
        }
    }

    IEnumerator RollRoutine(float t) {
        // canRoll stays false for t seconds, counted by summing frame deltas, so Roll calls within
        // that window are ignored.
        canRoll = false;
        Animator.SetTrigger("Roll");

        for (float duration = 0; duration < t; duration += Time.deltaTime) {
            yield return new WaitForEndOfFrame();
        }

        canRoll = true;
    }

    public void Attack() {
        FSMState attackState = fsm.allStates.Find(x => x.stateName == "Attack");
        if (attackState != null) {
            fsm.SetState(attackState);
        }
    }

    public void SetOnFire() {
        StartCoroutine(SetOnFireRoutine());
    }

    IEnumerator SetOnFireRoutine() {
        // Adds 5 per second until the meter reaches 0.99, about 0.2 s from zero; the Clamp01 in
        // Update trims any overshoot past 1.
        while(onFireness < 0.99f) {
            onFireness += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
    }
}
