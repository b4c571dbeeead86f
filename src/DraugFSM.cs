using System.Collections.Generic;
using UnityEngine;

public class DraugFSM 
{
		public static FSMMachine CreateMachine(Draug draug)
		{
				FSMMachine machine = draug.GetComponent<FSMMachine>();
				if (machine == null) machine = draug.gameObject.AddComponent<FSMMachine>();
				
				DraugIdle 				idleState 	= new DraugIdle(machine, draug);
				DraugFollow 			followState = new DraugFollow ( machine, draug );
				DraugAttack 			atkState 		= new DraugAttack ( machine , draug );

				// Attack state can be entered from either of the other two states.
				FSMTransition.MultipleStateCharacterTransition(machine, new List<FSMState>(new FSMState[2]{idleState, followState}),
						atkState, 
						false,
						draug,
						null,
						() => Vector3.Distance(draug.PlayerCharacter.transform.position, draug.transform.position) < draug.AttackRange);
				
				// Follow state to Idle state.
				CharacterTransition followToIdle = new CharacterTransition ( machine , followState , idleState , false, draug );
				// Gives up beyond 30 units, or beyond FollowRange when that is longer, so it never gives up
				// where Idle would follow again; with the default FollowRange of 30 the two thresholds meet.
				followToIdle.SetDelegates ( null , () => Vector3.Distance( draug.transform.position, draug.PlayerCharacter.transform.position ) > Mathf.Max(30f, draug.FollowRange) );
				
				// Idle state to Follow state.
				CharacterTransition idleToFollow = new CharacterTransition ( machine , idleState , followState , false, draug);
				idleToFollow.SetDelegates ( null , () => Vector3.Distance ( draug.transform.position, draug.PlayerCharacter.transform.position ) < draug.FollowRange );

				return machine;
		}
}
