/*
 * Drives a troll enemy. Each frame it refreshes its eye and feet positions and its distance to the
 * player, then runs vision, flashlight and hearing checks that set two detection flags. An FSM
 * built by TrollFSMCreator in Start reads these flags and the public fields to pick states, and
 * those states call back into SetMovement, VoiceGroan, VoiceAnger and TravelTo. Update also fades
 * two looping music tracks by nearness and chase state, and starts or stops a running-breath
 * sound. Once playerKilled is set, the breathing sound can no longer start and the music fades to
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;

// must be attached to the same object as Character, which will automatically set Movement and gamepad
public class CH_TrollAI : Character
{
    // reference fields
	public FSMMachine myFSM;
    public Rigidbody body;
    private CapsuleCollider capsule;
    private Seeker seeker;
    private MovementBiped player;
    private Flashlight flashlight;

    public Transform headTransform;
    /// <summary>
    /// Set every frame by CheckPlayerDetection. It is true when the troll sees the player, when a
    /// flashlight within 40 units lights its head, or when any sound is heard.
    /// </summary>
    public AIFlag detectionLevel1 = new AIFlag();
    /// <summary>
    /// True on a close sighting or a flashlight within 20 units. OnCollisionEnter also sets it, but
    /// the next detection pass in Update recomputes it.
    /// </summary>
    public AIFlag detectionLevel2 = new AIFlag();
    /// <summary>
    /// True when a sphere cast from the troll to the player's feet is unobstructed, or when the
    /// player is within two body radii.
    /// </summary>
    public AIFlag clearTochargePlayer = new AIFlag();
    /// <summary>
    /// When true, a player whose horizontal direction lies left of facing (right-vector dot below
    /// -0.4) cannot be seen.
    /// </summary>
    public bool blindOnLeftEye = true;
    /// <summary>
    /// Divides the sight difficulty and is floored at 0.1, so a value of 2 halves the effective
    /// distance.
    /// </summary>
    public float eyeSightQuality = 1f;
    /// <summary>
    /// Chooses between the travel-to-sit and travel-to-loiter transitions in TrollFSMCreator.
    /// </summary>
    public bool sleepAfterTravel = true;
    public float wanderRange = 25f;

    private AudioSource musicSource1, musicSource2;
    public AudioClip musicClip1, musicClip2;
    /// <summary>
    /// Smoothed 0..1 levels that Update moves toward their targets and scales into the two volumes.
    /// </summary>
    private float musicLevel1, musicLevel2;

    public GameObject homeObject;
    /// <summary>
    /// Fixed in Start to homeObject's position, or to the spawn position when homeObject is null.
    /// </summary>
    private Vector3 homePosition = Vector3.zero;
    public GameObject travelGoal;

    // public properties
    public Vector3 positionOfFeet { get; set; }
    public Vector3 positionOfEyes { get; set; }
    public Vector3 directionOfEyes { get; set; }
    public float playerDistance { get; set; }
    public Vector3 lastSeenPlayerPos { get; set; }
    public AIFlag isRunning = new AIFlag();
    
    //misc variables
    public string trollSoundName = "Troll";

    /// <summary>
    /// Mutes VoiceGroan and VoiceAnger, blocks the breathing sound and zeroes the proximity music.
    /// </summary>
    public AIFlag playerCantHearMe = new AIFlag(); 
    public bool playerKilled { get; set; }

    public Vector3 HomePosition { get { return homePosition; } }
    public bool IsSitting { get; set; }
    public bool IsAsleep { get; set; }


	
	protected override void Start()
	{
        base.Start();

		InitializeFSM();

        Movement = GetComponent<MovementBiped>();
        gamepad = GetComponent<VirtualGamepad>();
        body = GetComponent<Rigidbody>();
        capsule = GetComponent<CapsuleCollider>();
        // Needs an object tagged as the player that carries MovementBiped. The flashlight is taken
        // from that same object.
        player = GameObject.FindGameObjectWithTag(LayersAndTags.Player_Tag).GetComponent<MovementBiped>();
        flashlight = player.GetComponent<Flashlight>();

        seeker = GetComponent<Seeker>();

        // Both tracks start at volume zero and keep playing, and Update only ever changes their
        // volume.
        musicSource1 = gameObject.AddComponent<AudioSource>();
        musicSource2 = gameObject.AddComponent<AudioSource>();
        TUtilities.InitializeAudioSourceForBGM(musicSource1);
        TUtilities.InitializeAudioSourceForBGM(musicSource2);
        musicSource1.clip = musicClip1;
        musicSource2.clip = musicClip2;
        musicSource1.volume = 0;
        musicSource2.volume = 0;
        musicSource1.Play();
        musicSource2.Play();

        if (homeObject != null)
            homePosition = homeObject.transform.position;
        else
            homePosition = transform.position;
	}
	
	protected override void Update()
	{
        base.Update();

        positionOfEyes = headTransform.position;
        positionOfFeet = transform.position;

        // The head bone's up minus right, flattened onto the ground plane, serves as the facing,
        // so it depends on how the rig's bone is oriented.
        Vector3 headForward = Vector3.ProjectOnPlane(headTransform.up - headTransform.right, Vector3.up);
        directionOfEyes = headForward.normalized;

        Vector3 dirToPlayer = (player.BottomPos - positionOfFeet);
        playerDistance = dirToPlayer.magnitude;
        // Published as a whole number: 12.8 units becomes 12.
        GlobalVariables.Instance.SetValue("TrollDistance", (int)playerDistance);

        // Compares state names as strings, so these must match the stateName values the states
        // assign.
        playerCantHearMe.IsTrue = GlobalVariables.Instance.GetValue("CantHearTroll") > 0
            && myFSM.currentState.stateName != "state_Chase" && myFSM.currentState.stateName != "state_Investigate"
            && myFSM.currentState.stateName != "state_SearchForPlayer";

        CheckPlayerDetection();
        clearTochargePlayer.IsTrue = IsPointReachable(player.BottomPos) || playerDistance < Movement.ScaledRadius * 2f;

		// For half a second after the last level-1 detection, the head keeps looking at the last
		// known position.
		if (detectionLevel1.TimeSinceTrue < 0.5f)
		{
			SetLookAtTarget(lastSeenPlayerPos, false);
		}

        isRunning.IsTrue = animator.GetFloat("Forward") > 1.3f;

        // Breathing starts after one second of running, provided no groan, anger or breath is
        // already playing and the troll has been audible for over a second. It stops once the
        // troll has not been running for a second.
        if (isRunning.TimeTrueFor > 1f 
            && (!playerKilled) && (CheckAudioVocalizing() == false) 
            && (CheckAudioBreathing() == false) && playerCantHearMe.TimeSinceTrue > 1f)
        {
            UnfabricManager.PlayEvent(trollSoundName + "RunBreathe", gameObject);
        }
        else if (isRunning.TimeSinceTrue > 1f)
        {
            UnfabricManager.StopEvent(trollSoundName + "RunBreathe", gameObject);
        }

        //Background Music
        float fadeDownSpeed = Time.deltaTime * 0.05f;
        float fadeUpSpeed = Time.deltaTime * 0.75f;
        // Full at 40 units or closer, zero at 70 or more. At 55 units, 15 * 0.0333 gives about
        // 0.5.
        float closeness = Mathf.Clamp01((-playerDistance + 70f) * 0.0333f);

        if(playerCantHearMe.IsTrue)
        {
            closeness = 0f;
        }

        float isChasing = myFSM.currentState.GetType() == typeof(TrollState_Chase) ? 1f : 0f;

        if(playerKilled)
        {
            closeness = isChasing = 0f;
            fadeUpSpeed = fadeDownSpeed = Time.deltaTime * 0.25f;
        }

        // Each step is capped per frame. At 0.05 per second a full fade takes 20 s, while the
        // chase track rises at 0.75 per second, about 1.3 s. After a kill, both move at 0.25 per
        // second, about 4 s.
        musicLevel1 += Mathf.Clamp(closeness - musicLevel1, -fadeDownSpeed, fadeDownSpeed);
        musicLevel2 += Mathf.Clamp(isChasing - musicLevel2, -fadeDownSpeed, isChasing > musicLevel2 ? fadeUpSpeed : fadeDownSpeed);
        musicSource1.volume = musicLevel1 * 0.2f;
        musicSource2.volume = musicLevel2 * 0.4f;

        // Sitting is expressed as full sneak input on the gamepad.
        if (IsSitting)
        {
            gamepad.SneakValue = 1f;
        }
        else
        {
            gamepad.SneakValue = 0f;
        }

		#region DEBUG STUFF
        if (detectionLevel2.IsTrue)
            Debug.DrawLine(positionOfEyes, positionOfEyes + directionOfEyes * 10f, Color.red);
        else if (detectionLevel1.IsTrue)
            Debug.DrawLine(positionOfEyes, positionOfEyes + directionOfEyes * 10f, Color.yellow);
        else
            Debug.DrawLine(positionOfEyes, positionOfEyes + directionOfEyes * 10f, Color.white);
		#endregion
	}
	
	void OnCollisionEnter(Collision col)
	{
        if (col.gameObject.layer == LayersAndTags.Player_Layer)
        {
            detectionLevel2.IsTrue = true;
        }
    }

	private void InitializeFSM()
	{
		myFSM = TrollFSMCreator.CreateTrollFSM(this);
		myFSM.StartMachine();
	}

	public bool CheckAudioVocalizing()
	{
		if (UnfabricManager.IsEventActive(trollSoundName + "Groan",gameObject) ||
		    UnfabricManager.IsEventActive(trollSoundName + "Anger",gameObject))
			return true;
		return false;
	}
		
	public bool CheckAudioBreathing()
	{
		if (UnfabricManager.IsEventActive(trollSoundName + "RunBreathe",gameObject))
			return true;
		return false;
	}

    /// <summary>
    /// Combines three senses. Vision needs the player within about 66° of the horizontal facing, a
    /// clear 0.5-radius sphere cast to the player's centre, and the troll awake. Sight difficulty
    /// is the feet-to-feet distance, tripled when the player is crouched more than halfway, divided
    /// by eyeSightQuality and quartered when the torch strength exceeds 0.5. Under 30 sees, under
    /// 15 really sees. Example: crouched at 20 units gives 60, not seen; with the torch lit it
    /// gives 15, seen but not really.
    /// </summary>
    private void CheckPlayerDetection()
    {
        bool gotHeard = false;
        bool seesPlayer = false;
        bool reallySeesPlayer = false;
        bool shinedOnByFlashlight = false;
        bool shineClose = false;
		#region Vision Check
        Vector3 dirToPlayer = (player.CenterPos - positionOfEyes).normalized;
        float distToPlayer = (player.CenterPos - positionOfEyes).magnitude;
        Vector3 rightDirection = Vector3.Cross(Vector3.up, directionOfEyes).normalized;
        Vector3 dirToPlayerHorizontal = Vector3.ProjectOnPlane(player.CenterPos - positionOfEyes, Vector3.up).normalized;
        bool directionCheck = Vector3.Dot(directionOfEyes, dirToPlayerHorizontal) > 0.4f && (Vector3.Dot(rightDirection, dirToPlayerHorizontal) > -0.4f || !blindOnLeftEye);

        LayerMask visibleMask = LayersAndTags.AllSeeableLayers_Mask;
        //The magical line of code!
        bool seeCheck = (!Physics.SphereCast(new Ray(positionOfEyes, dirToPlayer), 0.5f, distToPlayer, visibleMask));
		
        if (seeCheck && directionCheck && !IsAsleep)
        {
            float seeDifficulty = playerDistance * (player.outputInfo.crouchAmount <= 0.5f ? 1f : 3f);
            seeDifficulty /= Mathf.Max(eyeSightQuality, 0.1f);
            if (PlayerCharacter.Torch.FireStrength > 0.5f)
                seeDifficulty /= 4f;

            if (seeDifficulty < 30f)
            {
                seesPlayer = true;
                if (seeDifficulty < 15f)
                {
                    reallySeesPlayer = true;
                }
            }
        }
		#endregion
		#region FlashLight Check
		if (flashlight.ShiningOnObject(headTransform.position))
        {
            Vector3 lightSourcePos = flashlight.lightSource.transform.position;
            Vector3 lightToHead = positionOfEyes - lightSourcePos;
            if (lightToHead.sqrMagnitude <= 40f * 40f)
            {
                shinedOnByFlashlight = true;
            }
            if (lightToHead.sqrMagnitude <= 20f * 20f)
            {
                shineClose = true;
            }
        }
		#endregion
		#region Sound Check
        // Any sound at all reported at the feet counts as hearing the player.
        List<AISound> soundsHeard = AIHearingSystem.GetHeardSounds(positionOfFeet, 1f);
        if (soundsHeard.Count > 0)
        {
            gotHeard = true;
        }

		#endregion

        detectionLevel1.IsTrue = seesPlayer || shinedOnByFlashlight || gotHeard;
        detectionLevel2.IsTrue = reallySeesPlayer || shineClose;

        if (detectionLevel1.IsTrue)
        {
            // Records the player's feet on any level-1 cause, hearing included.
            lastSeenPlayerPos = player.BottomPos;
        }
    }

    // AI STUFFS
    protected bool IsPointReachable(Vector3 point)
	{
		// Checking if the point is reachable
		// Using spherecast to check if the point is safe

		//The raycast will ignore triggers and the player
		LayerMask stoppingLayers = LayersAndTags.AllStoppingLayers_Mask;

		//Size of sphere's radius
		float checkSize = Movement.ScaledRadius * 0.75f;

		//Where the spherecast starts
		Vector3 originFloor = Movement.BottomPos + Vector3.up * (checkSize + 0.4f);

		//Where the spherecast ends
		Vector3 targetFloor = point + Vector3.up * (checkSize + 0.4f);

		// The sphere is 0.75 of the body radius and is raised radius + 0.4 above both ends. The
		// cast length is shortened by one radius, so an obstacle right at the target does not
		// count. With radius 1: a 0.75 sphere starting 1.15 above the feet.
		RaycastHit hitInfo = new RaycastHit();

		//If it hits something between the point and this object it is not reachable
		return !Physics.SphereCast(originFloor, checkSize, targetFloor - originFloor, out hitInfo,
			(targetFloor - originFloor).magnitude - checkSize, stoppingLayers);
	}

    // AI Action functions (should be used by fsm states)
	public void SetMovement(Vector3 direction, float speed)
	{
        // All movement requests are ignored while the animator's Sit flag is set.
        if (animator.GetBool("Sit"))
        {
            return;
        }
		direction = Vector3.ProjectOnPlane(direction,Vector3.up);
			direction.Normalize();
        // Speed is split into walk and sprint. 1.5 gives walk input 1 and sprint 0.5, 2 or more
        // gives full sprint, and 0 stops the troll.
        float sprintSpeed = Mathf.Clamp(speed - 1, 0f, 1f);
			speed = Mathf.Clamp(speed, 0f, 1f);
			if(gamepad != null)
			{
				gamepad.SetMovementInput(direction * speed);
			gamepad.SprintValue = sprintSpeed;
			}
	}
	
	public void VoiceGroan()
	{
		if (playerCantHearMe.IsTrue)
		{
			return;
		}

		// Stops the other voice sounds first so only one vocal sound plays at a time.
		UnfabricManager.StopEvent(trollSoundName + "RunBreathe",gameObject);
		UnfabricManager.StopEvent(trollSoundName + "Anger",gameObject);
		UnfabricManager.PlayEvent(trollSoundName + "Groan",gameObject);
	}
	
	public void VoiceAnger()
	{
		if (playerCantHearMe.IsTrue)
		{
			return;
		}

		UnfabricManager.StopEvent(trollSoundName + "RunBreathe", gameObject);
        UnfabricManager.StopEvent(trollSoundName + "Groan", gameObject);
        UnfabricManager.PlayEvent(trollSoundName + "Anger", gameObject);
	}

    public void TravelTo() // something for the fsm to call
	{
        // Looks the state up by name. It logs an error and stays in the current state when the
        // state or travelGoal is missing.
        FSMState travelState = myFSM.allStates.Find(x => x.stateName == "state_TravelToGoal");
        if (travelState != null && travelGoal != null)
            myFSM.SetState(travelState);
        else
            Debug.LogError("Troll lacks travel state or location.");
	}

    public void TriggerLosePlayer() // triggered by playerDeath
    {
        playerKilled = true;
    }
}
