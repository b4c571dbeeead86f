/*
 * A Character driven by a state machine that DraugFSM builds in Awake and that is started in
 * Start, so all states exist before the machine runs. The draug records where it spawned so the
 * idle state can return there. Its child particle systems start stopped. When EnableEtheral is
 * called, it fades a material property named Opacity in or out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Draug : Character
{
	public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
	public Renderer Renderer;
	public float AttackRange = 2f;
	public float FollowRange = 30f;
	public float ObserveRange = 7f;
	
	public bool BeingWatched = false;
	
	public Vector3 SpawnLocation
	{
		get; private set;
	}

	private float fadeDuration = 1f;

	public bool Standing = false;
	public  GameObject[] KillAnimations = new GameObject[4];

	private FSMMachine fsm;

	protected override void Awake()
	{
		base.Awake();
		ParticleSystems.AddRange(GetComponentsInChildren<ParticleSystem>());
		foreach (var ps in ParticleSystems)
		{
			ps.Stop();	
		}
		
		// Captured once in Awake; the idle state walks back here whenever the draug is more than 1
		// unit away.
		SpawnLocation = transform.position;
		
		// Create state machine
		fsm = DraugFSM.CreateMachine( this );
	}
	
	protected override void Start()
	{
		base.Start(); 
		// Activate machine
		fsm.StartMachine();
	}

    void Update()
    {
	    foreach (var ps in ParticleSystems)
	    {
		    // Reset every frame so each emitter's forward axis points straight up, whichever way
		    // the body turns.
		    ps.transform.rotation = Quaternion.Euler(-90, 0, 0);
	    }
    }

    public void EnableEtheral(bool enable)
    {
	    // Stops a fade that is still running so only one coroutine writes the opacity; a new fade
	    // always starts from 0 or 1, not from the current value.
	    if (enableEtheralCourtineTracker != null) StopCoroutine(enableEtheralCourtineTracker);
	    enableEtheralCourtineTracker = StartCoroutine(EnableEtheralCourtine(enable));
    }

    void OnDisable()
    {
    
    }

    private Coroutine enableEtheralCourtineTracker;
    private IEnumerator EnableEtheralCourtine(bool enable)
    {
	    float start = Time.time;
	    // The condition reduces to duration < fadeDuration, a 1 s fade; the final value (exactly 1
	    // or 0) is written after it.
	    for (float duration = 0; start + duration < start + fadeDuration; duration += Time.deltaTime)
	    {
		    float t = duration / fadeDuration;
		    float value = enable ? t : 1 - t;
		    Renderer.material.SetFloat("Opacity", value);
		    yield return new WaitForEndOfFrame();
	    }
	    Renderer.material.SetFloat("Opacity", enable ? 1f : 0f);
    }
}
