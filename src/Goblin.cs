/*
 * Sets up a goblin character. Awake builds its state machine through GoblinFSM. Start gives it a
 * green point light, adds every object tagged as a goblin hiding place to HidingPoints, and only
 * then starts the machine. Hide and GoOutOfHiding fire an animator trigger, wait for the end of
 * the frame, then wait for the length of the animator's current layer 0 state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(FSMMachine))]
[RequireComponent(typeof(MovementBiped))]
public class Goblin : Character, StateHiding.ICanHide
{
    public static string JumpTrigger = "Jump";
    public static string TauntTrigger = "Taunt";
    public static string RandomIdleTrigger = "RandomIdle";
    public static string LaughTrigger = "Laugh";

    private FSMMachine fsm;
    public List<GameObject> HidingPoints = new List<GameObject>();

    public GameObject CurrentHidingPlace { get; set; }

    protected override void Awake()
    {
        base.Awake(); 
        fsm = GoblinFSM.CreateGoblinMachine(this);
    }

    // Use this for initialization
    protected override void Start()
    {
        InputWeight = 1f;
        Light light = gameObject.AddComponent<Light>();
        light.type = LightType.Point;
        light.range = 5;
        light.intensity = 2;
        light.color = Color.green;

        // Tagged objects are appended, so points assigned in the inspector stay in the list.
        HidingPoints.AddRange(GameObject.FindGameObjectsWithTag(LayersAndTags.GoblinHidingPlace_Tag));

        fsm.StartMachine();
    }

    public List<GameObject> HidingSpots()
    {
        return HidingPoints;
    }

    public IEnumerator Hide(GameObject targetLocationGameObject)
    {
        Animator anim = GetComponentInChildren<Animator>();
        anim.SetTrigger(Goblin.TauntTrigger);

        Debug.Log("Triggering jump out of hiding");

        // Gives the animator the rest of the frame after the trigger before its state length is
        // read.
        yield return new WaitForEndOfFrame();

        var info = anim.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(info.length);
    }

	public IEnumerator GoOutOfHiding(GameObject targetLocationGameObject)
	{
		Animator anim = GetComponentInChildren<Animator>();
		anim.SetTrigger(Goblin.JumpTrigger);

		Debug.Log("Triggering jump out of hiding");

		yield return new WaitForEndOfFrame();

		var info = anim.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(info.length);
	}
}
