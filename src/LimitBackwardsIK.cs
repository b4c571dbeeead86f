/*
 * Fades the position weight of every listed IK solver toward zero as lookAtTarget moves behind
 * this object, judged by the angle between this object's forward direction and the direction to
 * the target. The weight is squared and smoothed, and solvers are left untouched while no target
 * is assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

public class LimitBackwardsIK : MonoBehaviour 
{

	[SerializeField]
	public List<IK> solvers = new List<IK>();

	public GameObject lookAtTarget;
	public float maxAngle = 150f;
	public float fadeOverAngles = 60f;

	private float weight;
	private float weightVelocity;

	private void Update()
	{
		if (lookAtTarget != null)
		{
			Vector3 look = (lookAtTarget.transform.position-transform.position).normalized;
			float angle = Vector3.Angle(look, transform.forward);

			float weightGoal = Mathf.Clamp01(TUtilities.MapValue(angle, maxAngle-fadeOverAngles, maxAngle, 1f, 0f));
			weightGoal *= weightGoal;
            weight = Mathf.SmoothDamp(weight, weightGoal, ref weightVelocity, 0.01f, Mathf.Infinity, Time.deltaTime);

			for (int i = 0; i < solvers.Count; i++)
			{
				if (solvers[i] != null)
				{
					solvers[i].GetIKSolver().IKPositionWeight = weight;
				}
			}
		}
	}
}
