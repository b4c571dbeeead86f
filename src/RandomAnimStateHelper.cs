/*
 * On entering a state, sets the IntIdentifier integer to a random value from 0 to animationCount
 * minus one, then runs the base handling.
 */
using UnityEngine;

public class RandomAnimStateHelper : AnimStateHelper {
	public string IntIdentifier = "Index";
	public int animationCount;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetInteger(IntIdentifier, Random.Range(0, animationCount));
		base.OnStateEnter(animator, stateInfo, layerIndex);
	}
}
