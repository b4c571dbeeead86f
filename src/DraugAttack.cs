/*
 * Kill state. On its first update it picks an animation index from whether the draug is standing
 * and whether it is in front of the player. It spawns separate player and draug models at the
 * player's pose, sends Die to the player and hides both real objects. The triggered flag stops
 * this from repeating until the state is exited.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DraugAttack : FSMState
{
	private bool triggered;

	private Draug draug;
	public DraugAttack(FSMMachine fsm, Draug character) : base( fsm )
	{
		draug = character;
		stateName = "DraugAttack";
	}
	
	protected override IEnumerator EnterStateCoroutine()
	{
		return base.EnterStateCoroutine();
	}
	
	protected override void StateUpdate()
	{
		if (triggered) return;
		
		Transform playerTransform = draug.PlayerCharacter.transform;
		Transform npcTransform = draug.transform;

		Vector3 playerToNPC = npcTransform.position - playerTransform.position;

		// Positive when the draug is ahead of the player's facing direction; for example, a draug
		// 2 units straight ahead gives 2 and one 2 units behind gives -2.
		float side = Vector3.Dot(playerToNPC, playerTransform.forward);
		bool isFront = side > 0;
		
		
		Debug.Log(side);
		
        GameObject player = (GameObject)Object.Instantiate(Resources.Load("Objects/KarenClean"),playerTransform.position, playerTransform.rotation); 
		GameObject enemy  = (GameObject)Object.Instantiate(Resources.Load("Objects/DraugClean"), playerTransform.position, playerTransform.rotation); 
		Animator playerAnim = player.GetComponent<Animator>();
		Animator enemyAnim = enemy.GetComponent<Animator>();
		int animationIndex;
		
		if (draug.Standing)
		{
			if (isFront)
			{
				animationIndex = 0;
			}
			else
			{
				animationIndex = 1;
			}
		}
		else
		{
			if (isFront)
			{
				animationIndex = 3;
			}
			else
			{
				animationIndex = 4;
			}
		}

		
		// Both spawned animators get the same index so the two models play as a pair.
		playerAnim.SetInteger("index", animationIndex);
		enemyAnim.SetInteger("index", animationIndex);
		draug.PlayerCharacter.SendMessage("Die", 5f);
		playerTransform.gameObject.SetActive(false);
		npcTransform.gameObject.SetActive(false);
		triggered = true;
		
		base.StateUpdate();
	}
	
	protected override IEnumerator ExitStateCoroutine()
	{
		// Cleared on exit so the kill can run again if the state is entered later.
		triggered = false;
		return base.ExitStateCoroutine();
	}
}
