/*
 * Each frame refreshes the flags that HuldraFSM's transitions read. These cover whether the
 * player's flashlight or torch is on her, whether recent light bothers or hurts her given the
 * distance, and whether the player stands near one of her point lights. Awake builds and starts
 * the machine.
 */
using UnityEngine;

public class Huldra : Character
{
    public Transform[] hidingSpots;
    public Transform[] pointLights;
    private AIFlag beingShoneOn = new AIFlag();
    public AIFlag beingBothered = new AIFlag();
    public AIFlag beingHurt = new AIFlag();
    public AIFlag playerInLight = new AIFlag();
    public bool immuneToLight = false;

    public float maxPlayTime = 8f;
    public float playTimeReduction = 1f;
    public float playDistance = 15f;
    public float tooClose = 9f;
    public float killRange = 2f;
    public Animator Animator { get; private set; }
    public bool CanAttack { get; private set; }

    private FSMMachine fsm;
    private Collider collider;
    private Coroutine fadeRoutine;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        Animator = GetComponentInChildren<Animator>();
        fsm = HuldraFSM.CreateMachine(this);
        fsm.StartMachine();

    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
		SetLookAtTarget(PlayerCharacter.transform.position + Vector3.up * 1.7f);
		var torchBurnAmount = PlayerCharacter.Torch.BurnAmount(gameObject);
		bool torchInEyes = torchBurnAmount > 0.3f;
        // The flashlight is tested 1.6 units up, and the torch counts once its burn amount exceeds
        // 0.3.
        bool shoinedOnFlashlight = PlayerCharacter.Flashlight.ShiningOnObject(transform.position + Vector3.up * 1.6f);
		bool shinedOnTorch = torchInEyes;
        bool playerShoinedOn = shinedOnTorch || shoinedOnFlashlight;
        beingShoneOn.IsTrue = playerShoinedOn;
        var vectorDistance = PlayerCharacter.transform.position - transform.position;
        var distance = vectorDistance.magnitude;
        // Light within the last 0.2 s bothers her up to 40 units away and hurts her within 15.
        beingBothered.IsTrue = beingShoneOn.TimeSinceTrue < 0.2f && distance < 40;
        beingHurt.IsTrue = beingShoneOn.TimeSinceTrue < 0.2f && distance < 15;

        var playerNearLight = false;
        for (var i = 0; i < pointLights.Length; i++)
        {
            // 49 is 7 squared, so the player is near a light within 7 units; immunity to light
            // clears the flag.
            if ((pointLights[i].transform.position - PlayerCharacter.transform.position).sqrMagnitude < 49)
            {
                playerNearLight = true;
                break;
            }
        }
        playerInLight.IsTrue = playerNearLight && !immuneToLight;
    }
}	
