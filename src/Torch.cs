/*
 * Manages the player's torch. Enabling the component shows the torch object and its animator
 * layer, and disabling hides them and sets fire strength to 0. Pressing interact while standing
 * and free starts a wave animation, during which strength is 1.75 before it decays back to 1.
 * LateUpdate emits particles by hand, and BurnAmount turns a character's position into a 0..1 burn
 * factor.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Player))]
public class Torch : MonoBehaviour 
{
	private Player player;
	public GameObject torchObject;
    public Animator animator;
    private int animatorLayer = 3;
	public bool startWithTorch;
    public ParticleSystem[] torchParticleSystems;
    /// <summary>
    /// Fractional particles carried to the next frame, one slot per particle system.
    /// </summary>
    private float[] leftOverParticles;

    private float burnRange = 9f;
    private float waveStrength = 1.75f;
    private float currentFireStrength = 1f;
    public float FireStrength
    {
        get { return currentFireStrength; }
    }
	
    void OnEnable()
    {
        animator.SetLayerWeight(animatorLayer, 1f);
		
		if(torchObject != null)
		torchObject.SetActive( true );
    }
    void OnDisable()
    {
        animator.SetLayerWeight(animatorLayer, 0f);

		if(torchObject != null)
		torchObject.SetActive( false );
		
        currentFireStrength = 0f;
    }
	
	void Start() 
	{
		player = GetComponentInChildren<Player>();

        leftOverParticles = new float[torchParticleSystems.Length];
        foreach (ParticleSystem ps in torchParticleSystems)
        {
            ps.playOnAwake = false;
        }

		// Disabling here runs OnDisable, which hides the torch and zeroes its strength.
		if( !startWithTorch ) enabled = false;
	}
	
	void Update() 
	{
        // Only starts when no wave is playing and crouchAmount is below 0.1. Index is 0 or 1
        // because Range's integer maximum is exclusive.
        if (PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT) && !GameManager.Instance.GamePaused && !GameManager.Instance.PlayerOccupied && !animator.GetBool("TorchWave") && player.Movement.outputInfo.crouchAmount < 0.1f)
        {
            animator.SetInteger("Index", UnityEngine.Random.Range(0, 2));
            animator.SetBool("TorchWave", true);
        }
        if (animator.GetBool("TorchWave"))
        {
            currentFireStrength = waveStrength;
        }
        else
        {
            // The lower clamp of 1 keeps strength at 1 or more while enabled. Falling from 1.75
            // takes 0.75 s.
            currentFireStrength = Mathf.Clamp(currentFireStrength - Time.deltaTime, 1f, waveStrength); // fire fadeout
        }
	}
    void LateUpdate()
    {
        for (int i = 0; i < torchParticleSystems.Length; i++)
        {
            float rate = torchParticleSystems[i].emission.rate.constant;
            float time = Time.deltaTime;
            // Example: at rate 30 and 0.016 s, 0.48 plus the carry is emitted as a whole number.
            // The fraction is kept, so over time the emission matches the rate.
            float numberToEmit = time * rate + leftOverParticles[i];
            torchParticleSystems[i].Emit((int)numberToEmit);
            leftOverParticles[i] = numberToEmit - Mathf.Floor(numberToEmit);
        }
    }
    public float BurnAmount(GameObject burnedCharacter)
    {
        Vector3 dirToCharacter = Vector3.ProjectOnPlane(burnedCharacter.transform.position - transform.position, Vector3.up);
        // 1 straight ahead, 0.5 to the side, 0 behind.
        float adjacency = (Vector3.Dot(dirToCharacter.normalized, transform.forward) + 1f) * 0.5f;
        // Reach scales with strength: 9 units at 1, 15.75 while waving. A character 4.5 units
        // straight ahead at strength 1 gets 0.5.
        float magnitudeBurn = Mathf.Clamp01(1f - (dirToCharacter.magnitude / (burnRange * FireStrength)));
        return adjacency * magnitudeBurn;
    }
}
