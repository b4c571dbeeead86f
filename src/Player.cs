/*
 * Fear eases a 0-to-1 fear level toward a goal that InduceFear raises and that decays after a hold
 * time; Player ticks it from its own Update. Player caches its flashlight, torch, animator and IK
 * components from its children and counts the dense-foliage triggers it stands in to report
 * camouflage. It also runs a one-time death sequence that raises PlayerDied, and answers sight
 * checks with a view cone from HeadForward plus a blocking raycast.
 */
using System;
using UnityEngine;
using RootMotion.FinalIK;
using System.Collections.Generic;

public class Fear
{
    public float fearFactor = 0;
    public float FearFactor { get { return fearFactor; } }

    public float fearGoal = 0;
    public float fearTimeLeft = 0;
    public float fadeInThrottle = 1f;

    public void Update()
    {
        float deltaTime = Time.deltaTime;

        // The countdown is the hold time. The goal decays only once fewer than 20 seconds remain,
        // at 0.05 per second, so a goal of 1 takes a further 20 seconds to reach zero.
        fearTimeLeft = Mathf.Clamp(fearTimeLeft - deltaTime, 0f, 100f);
        if (fearTimeLeft < 20f)
        {
            fearGoal = Mathf.Clamp01(fearGoal - deltaTime * 0.05f);
        }

        fadeInThrottle = Mathf.Clamp(fadeInThrottle + deltaTime, 0.001f, 1f);

        // The rise rate is 1/(10*throttle) per second: 0.1 at throttle 1, so 10 seconds from 0 to
        // 1. At throttle 0.1 the rate is 1 per second, and the throttle recovers by 1 per second.
        // Otherwise fear falls at 1 per second.
        float change = (fearGoal > fearFactor) ? 1f * (deltaTime / (10f * fadeInThrottle)) : -1f * deltaTime;
        fearFactor = Mathf.Clamp01(fearFactor + (change));
    }

    public void InduceFear(float fearAmount, float allowFadeIn)
    {
        fearAmount = Mathf.Clamp01(fearAmount);
        allowFadeIn = Mathf.Clamp(allowFadeIn, 0.001f, 1f);

        // Fear weaker than the current goal is ignored. A goal of 0.5 puts 35 seconds on the clock
        // and holds for 15 seconds before decay.
        if (fearAmount >= fearGoal)
        {
            fearGoal = fearAmount;
            fearTimeLeft = 20f + fearAmount * 30f;
            // A smaller allowFadeIn makes fear rise faster; only the fastest pending request is
            // kept.
            if (allowFadeIn < fadeInThrottle) fadeInThrottle = allowFadeIn;
        }
    }
}

public class Player : Character
{
	//We only get one player character in the game
	public Flashlight Flashlight { get; private set; }
	public Torch Torch { get; private set; }

    public Animator Animator { get; private set; }
    public FullBodyBipedIK BipedIk { get; private set; }
    public LookAtIK LookAtIk { get; private set; }
    public CapsuleCollider Collider
    {
        get
        {
            return Movement.capsule;
        }
    }

    public GameObject CameraHook;
    public GameObject lookAtTarget;

    public GameObject deathFlashLight;
    public GameObject HeadForward;

    private List<GameObject> camouflagers = new List<GameObject>();
    /// <summary>
    /// True while at least one dense-foliage trigger the player entered has not yet been exited.
    /// </summary>
    public bool Camouflaged { get { return camouflagers.Count > 0; } }

    public Fear fearManager = new Fear();

    //For now, just let real PlayerCharacters be flashlight carriers
    protected override void Awake()
    {
        base.Awake();
        Flashlight = GetComponentInChildren<Flashlight>();
        Animator = GetComponentInChildren<Animator>();
        BipedIk = GetComponentInChildren<FullBodyBipedIK>();
        LookAtIk = GetComponentInChildren<LookAtIK>();
        Torch = GetComponentInChildren<Torch>();
    }

    public void LimitMovement(bool limit)
    {
        Animator.SetBool("Water", limit);
        Movement.LimitMovement(limit);
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
        fearManager.Update();
    }

    private bool isDead = false;

    public bool IsDead { get { return isDead; } }

    public delegate void PlayerDiedEventHandler(float secondsBeforeBlack, float secondsAfterBlack);
    public event PlayerDiedEventHandler PlayerDied;
   
    /// <param name="secondsBeforeBlack"> Seconds left before black screen takeover begins</param>
    public void Die(float secondsBeforeBlack)
            {
                if (!IsDead)
                {
                    if (deathFlashLight == null) deathFlashLight = Resources.Load<GameObject>("DeathFlashlight");

                    gamepad.ReadPlayerInput(false);
                    gamepad.SetMovementInput(Vector3.zero);
                    // This goes through the Activated setter, so the off sound plays if the light
                    // was lit. The dropped flashlight spawns one unit up only if the Flashlight
                    // component is enabled.
                    Flashlight.Activated = false;

                    if (Flashlight.enabled) Instantiate(deathFlashLight, transform.position + Vector3.up, transform.rotation);

                    isDead = true;
                    GameManager.Instance.PlayerOccupied = true;
                    GlobalVariables.Instance.SetValue("PlayerIsDead", 1);

                    OnPlayerDied(secondsBeforeBlack);
                }
            }

            protected void OnPlayerDied(float secondsBeforeBlack)
            {

                if (PlayerDied != null)
                {
                    // secondsAfterBlack is always 3 here.
                    PlayerDied(secondsBeforeBlack, 3);
                }
            }

    public float Detection { get { return 0f; } }
        
    /// <summary>
    /// Sees targetOb when it is within 90 degrees of HeadForward's forward direction, closer than
    /// 50 units, and no collider on the default, graphics, physics-and-graphics or terrain layers
    /// lies between them.
    /// </summary>
    public override bool CanSeeObject(GameObject targetOb)
    {
        var posHeadForward = HeadForward.transform;
        var MaxAngle = 90;
        var MaxDistance = 50;

        var posTargetOb = targetOb.transform;
        var agentToTarget = posTargetOb.position - posHeadForward.position;
        var cosine = Vector3.Dot(agentToTarget.normalized, posHeadForward.forward);
        // Clamping keeps Acos inside its domain when rounding pushes the dot product just past -1
        // or 1.
        var angle = Mathf.Acos(Mathf.Clamp(cosine, -1f, 1f)) * Mathf.Rad2Deg;

        //draw the raycast for debug
        LayerMask layerMask = LayersAndTags.Default_Mask | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.PhysicsAndGraphicsCollider_Mask | LayersAndTags.Terrain_Mask;

        var dist = agentToTarget.magnitude;
        if (angle <= MaxAngle && dist < MaxDistance)
        {
            Debug.DrawLine(posTargetOb.position, posHeadForward.position, Color.blue, 1f);
            return !Physics.Raycast(posHeadForward.position, agentToTarget, dist, layerMask);
        }
        else
        {
            Debug.DrawLine(posTargetOb.position, posHeadForward.position, Color.red, 1f);
            return false;
        }
    }

    //////////////////////////////////////////
    /// trigger listeners
    /// 

    private string _DoorTrigger = "GrabDoor";
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer)
        {
            // The Contains check keeps each foliage object in the list only once.
            if(!camouflagers.Contains(col.gameObject)) camouflagers.Add(col.gameObject);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer)
        {
            if(camouflagers.Contains(col.gameObject)) camouflagers.Remove(col.gameObject);
        }
    }
}
