/*
 * Attack clears canAttack, then waits AttackDuration seconds, counted in frame time.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour 
{
	private bool canAttack = true;
	public float AttackDuration = 2f, Range = 2f;

	void Update() 
	{
	
	}

	protected virtual IEnumerator Attack()
	{
		float duration = 0f;
		canAttack = false;
		while(duration < AttackDuration)
		{
			yield return new WaitForEndOfFrame();
			duration += Time.deltaTime;
		}	
	}
}
