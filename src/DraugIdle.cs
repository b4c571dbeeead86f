/*
 * Idle state. On entry it waits a random 0 to 5 seconds. Whenever the draug is more than 1 unit
 * from its spawn location and no walk is running, it walks back there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DraugIdle : FSMState
{
	private bool moving;
	private Draug draug;
	private float moveupdate;
	private Vector3 previousPos;

	public DraugIdle(FSMMachine fsm, Draug character) : base( fsm )
	{
		stateName = "DraugIdle";
		draug = character;
	}
	
	protected override IEnumerator EnterStateCoroutine()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0, 5f));
	}
	
	protected override void StateUpdate()
	{
		Vector3 restPos = draug.SpawnLocation;
		Vector3 npcPos = draug.transform.position;
		float distToRest = Vector3.Distance(restPos, npcPos);
		
		if (!moving && distToRest > 1f)
		{
			MoveTo(draug.SpawnLocation, 1, 0, OnEndMove);
		}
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
		// Every end status, including failure, interruption and timeout, clears moving, so a walk
		// that did not arrive is retried on the next update while the draug is still far from its
		// spawn location.
		moving = false;
		Debug.Log(status);
	}
}
