/*
 * Follow state. While the player is watching with vision on, the draug paths straight at the
 * player. Otherwise it keeps its distance: it stops inside ObserveRange, and beyond 1.1 times that
 * range it walks to the point ObserveRange from the player on its own side. moveupdate limits new
 * path requests to about one per second, and moving tracks whether a walk is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DraugFollow : FSMState
{
	private bool moving;
	private Draug draug;
	private float moveupdate;
	private Vector3 previousPos;

	public DraugFollow(FSMMachine fsm, Draug character) : base( fsm )
	{
		stateName = "DraugFollow";
		draug = character;
	}
	
	protected override IEnumerator EnterStateCoroutine()
	{
		return base.EnterStateCoroutine();
	}
	
	protected override void StateUpdate()
	{
		Vector3 playerPos = draug.PlayerCharacter.transform.position;
		Vector3 npcPos = draug.transform.position;
		float distToPlayer = Vector3.Distance(playerPos, npcPos);

		if (draug.BeingWatched)
		{
			if (moveupdate > 1 )
			{
				// Repaths to the player's current position even while already moving, because
				// MoveTo restarts the walk.
				MoveTo(playerPos, 1, 0, OnEndMove);
				moveupdate = 0;
			}
		}
		else if (distToPlayer < draug.ObserveRange) 
		{
			if (moving)
			{
				// StopWalking invokes OnEndMove with Interrupted, which clears moving.
				StopMove();
			}

		} else if (distToPlayer > draug.ObserveRange * 1.1f && !moving) 
		{
			Vector3 awayFromPlayer = (npcPos - playerPos).normalized;
			// With ObserveRange 7 and the draug 12 units away, the goal lies 7 units from the
			// player on the same line, 5 units closer to the player; between 7 and 7.7 units no
			// move starts.
			Vector3 point = playerPos + awayFromPlayer * (draug.ObserveRange);
			if (moveupdate > 1 )
			{
				MoveTo(point, 1, 0, OnEndMove);
				moveupdate = 0;
			}
		} 

		previousPos = playerPos;
		moveupdate += Time.deltaTime;
	}
	
	protected override IEnumerator ExitStateCoroutine()
	{
		return base.ExitStateCoroutine();
	}

	private void StopMove()
	{	
		draug.StopWalking();
	}

	private void MoveTo(Vector3 pos, float walk, float sprint, Character.TraversePathEndDelegate endDelegate)
	{
		draug.MoveTo(pos, walk, sprint, endDelegate);
		moving = true;
	}

	private void OnEndMove(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
	{
		moving = false;
		Debug.Log(status);
	}
}
