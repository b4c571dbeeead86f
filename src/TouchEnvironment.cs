/*
 * Makes the left hand reach for nearby surfaces through FinalIK full-body IK. Each frame it casts
 * rays from the left shoulder forward-down and left-down, and takes a hit that lies in front, to
 * the left and nearer than tooFar. The goal is kept until it leaves that range. The goal lives in
 * the character's local space and is smoothed, and the hand weight and elbow bend weight fade in
 * and out together. A front hit replaces a side goal, but a side hit never replaces a front goal.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class TouchEnvironment : MonoBehaviour 
{
    private enum GoalInfo { NoGoal, SideGoal, FrontGoal }

	public FullBodyBipedIK bodyIK;
	/// <summary>
	/// Bit 0 only, the Default layer.
	/// </summary>
	public LayerMask touchLayers = 1;
	/// <summary>
	/// Rays reach twice tooFar, but only hits nearer than tooFar are accepted. Goals sit
	/// surfaceFloating off the surface along its normal.
	/// </summary>
	public float tooFar = 0.7f, tooClose = 0.2f, surfaceFloating = 0.1f;
	public float positionMultiplier = 1f, rotationMultiplier = 1f;

    /// <summary>
    /// Local-space offset for the elbow bend goal.
    /// </summary>
    public Vector3 relativeBendGoal = Vector3.zero;

    private Vector3 absoluteGoal = Vector3.zero;
    /// <summary>
    /// Kept in local space so the hand moves with the body instead of lagging behind in world
    /// space.
    /// </summary>
    private Vector3 relativeGoal = Vector3.zero;
    private Vector3 relPosVel = Vector3.zero;
    private GameObject bendGoal; 
    private float smoothWeight, smoothWeightVelocity;
    private GoalInfo goalInfo;

	void Awake() 
	{
		// Create a game object where the bend goal and hand goal will be placed in the world
		bendGoal = new GameObject();
		bendGoal.name = "_TouchBendGoal";

		// Assigning the _touchBendGoal to the constrains
		bodyIK.solver.leftArmChain.bendConstraint.bendGoal = bendGoal.transform;
	}

    void Update()
    {
        IKEffector bodyIKeffector = bodyIK.solver.leftHandEffector;
        Vector3 shoulderLocation = bodyIK.solver.leftArmChain.nodes[0].solverPosition;

        Vector3 frontDir = (transform.forward - transform.right * 0.1f - transform.up).normalized;
        Vector3 leftDir = (transform.forward - transform.right - transform.up).normalized;

        // Checking angles for debugging
        Debug.DrawLine(shoulderLocation, shoulderLocation + leftDir * tooFar * 2f, Color.blue);
        Debug.DrawLine(shoulderLocation, shoulderLocation + frontDir * tooFar * 2f, Color.blue);
        Debug.DrawLine(shoulderLocation, shoulderLocation + (leftDir + frontDir).normalized * tooFar * 2f, Color.blue);

        // Drops the current goal once it falls outside reach, for example after walking away.
        if (!IsInRange(absoluteGoal - shoulderLocation))
        {
            goalInfo = GoalInfo.NoGoal;
        }
        RaycastHit hitInfo = new RaycastHit();

        if (goalInfo == GoalInfo.NoGoal || goalInfo == GoalInfo.SideGoal)
        {
            if (Physics.Raycast(shoulderLocation, frontDir, out hitInfo, tooFar * 2f, touchLayers)
                && IsInRange(hitInfo.point - shoulderLocation))
            {
                absoluteGoal = hitInfo.point + hitInfo.normal * surfaceFloating;
                goalInfo = GoalInfo.FrontGoal;
            }
        }
        if (goalInfo == GoalInfo.NoGoal)
        {
            // If the diagonal ray hits but out of range, the pure left ray is not tried this
            // frame.
            if (Physics.Raycast(shoulderLocation, (frontDir + leftDir), out hitInfo, tooFar * 2f, touchLayers))
            {
                if (IsInRange(hitInfo.point - shoulderLocation))
                {
                    absoluteGoal = hitInfo.point + hitInfo.normal * surfaceFloating;
                    goalInfo = GoalInfo.SideGoal;
                }
            }
            else if (Physics.Raycast(shoulderLocation, leftDir, out hitInfo, tooFar * 2f, touchLayers)
                && IsInRange(hitInfo.point - shoulderLocation))
            {
                absoluteGoal = hitInfo.point + hitInfo.normal * surfaceFloating;
                goalInfo = GoalInfo.SideGoal;
            }
        }

        float goalWeight = 0f;
        // With no goal, the destination stays at the current position, so the hand holds still
        // while its weight fades out.
        Vector3 relativeDestination = relativeGoal;
        if (goalInfo != GoalInfo.NoGoal)
        {
            goalWeight = 1f;
            relativeDestination = transform.InverseTransformPoint(absoluteGoal);
        }

        relativeGoal = Vector3.SmoothDamp(relativeGoal, relativeDestination, ref relPosVel, 0.2f, float.PositiveInfinity, Time.deltaTime);
        bodyIKeffector.position = transform.TransformPoint(relativeGoal);

        smoothWeight = Mathf.SmoothDamp(smoothWeight, goalWeight, ref smoothWeightVelocity, 0.4f, float.PositiveInfinity, Time.deltaTime);
        bodyIKeffector.positionWeight = smoothWeight * positionMultiplier;

        bendGoal.transform.position = transform.TransformPoint(relativeBendGoal);
        bodyIK.solver.leftArmChain.bendConstraint.weight = smoothWeight;

        Debug.DrawLine(transform.TransformPoint(relativeGoal), transform.TransformPoint(relativeGoal) + Vector3.up);
    }

    private bool IsInRange(Vector3 shoulderToPoint)
    {
        Vector3 direction = shoulderToPoint.normalized;

        float distance = shoulderToPoint.magnitude;

        // Accepts only points in the front half-space and the left half-space that are nearer than
        // tooFar.
        return Vector3.Dot(direction, transform.forward) > 0f 
            && Vector3.Dot(direction, -transform.right) > 0f
            && distance < tooFar;
    }

	private Vector3 RelativeToShoulder(Vector3 absolutePosition, Vector3 shoulderPosition)
	{
		return absolutePosition - shoulderPosition;
	}
}
