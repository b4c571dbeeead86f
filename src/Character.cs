using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using RootMotion.FinalIK;

[RequireComponent(typeof(Seeker))]
[RequireComponent(typeof(VirtualGamepad))]

public class Character : MonoBehaviour
{
	// Callback for when the character's attack queue has been emptied
	public delegate void AttackDelegate(Collider[] hitColliders);
	
	public enum MoveCompleteStatus
	{
		Finished,
		Interrupted,
		FailedToFindPath,
		Timeout
	}
	public delegate void TraversePathEndDelegate( MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target );

	private Player playerCharacter = null;

	private LookAtIK lookAtIK = null;
	private Vector3 lookAtGoal = Vector3.zero;
	private float lastIKCall = 0f;
	private bool permanentIK = false;
	
	// These options are mostly for intermediary members (NPC.cs) to check and reset before starting a new action
	private bool lookAtEnabled = true;
	private float maxBackwardsIKAngle = 150;

	public AIFlag playerIsHuntable = new AIFlag();
	public AIFlag playerChargable = new AIFlag();
	public AIFlag IsWalking = new AIFlag();
	
	private NNConstraint pathGridConstraint;

	private bool isWalking = false;
	public float SprintWeight = 0;
	public float SneakWeight = 0;

	public float InputWeight = 1f;
	public int GraphMask = -1;

	protected float moveToTimeOutLimit = 5f; // If path has taken this long to reach, stop. Reset if the goal moves away from character
	public bool AlwaysStayOnGrid = false;

	private GraphNode lastValidNode = null;
	private AIFlag OutOfBounds = new AIFlag();
	
	public virtual Player PlayerCharacter
	{
		get { return playerCharacter ?? (playerCharacter = FindObjectOfType<Player>()); }
	}
	
	public Seeker pathfinder
	{
		get;
		protected set;
	}
	
	public MovementBiped Movement
	{
		get;
		protected set;
	}
	
	public VirtualGamepad gamepad
	{
		get;
		protected set;
	}
	
	public Animator animator
	{
		get;
		protected set;
	}
	
	// Vars for walking along a path
	protected Path pathToFollow;
	protected TraversePathEndDelegate traversePathCallback;
	
	private Coroutine 	pathTraveler;
	private Coroutine 	pointTraveler;
	private Transform 	dummyPointTransform;
	public float 		PathProgress { get; private set; }
	
	private float CloseEnoughDistance = 0.1f;
	
	/// <summary>
	/// Caches components and detaches the look-at IK target so it can be moved in world space
	/// without following the body. Seeker and VirtualGamepad are required, so the AddComponent
	/// fallbacks only run if the components are missing.
	/// </summary>
	protected virtual void Awake()
	{
		pathfinder = GetComponent<Seeker>() ?? gameObject.AddComponent<Seeker>();
		gamepad = GetComponent<VirtualGamepad>() ?? gameObject.AddComponent<VirtualGamepad>();
		Movement = GetComponentInChildren<MovementBiped>();
		animator = GetComponentInChildren<Animator>();
		isWalking = false;
		
		if (lookAtIK == null)
		{
			lookAtIK = GetComponentInChildren<LookAtIK>();
		}
		
		// Detach the IK Target
		if (lookAtIK != null)
		{
			// Unparenting lets the target keep a world position that Update eases toward
			// lookAtGoal, instead of swinging with the head.
			lookAtIK.solver.target.parent = null;
		}

		// Nearest-node queries only return walkable nodes, so lastValidNode and the player's node
		// are always on walkable ground.
		pathGridConstraint = new NNConstraint ();
		pathGridConstraint.constrainWalkability = true;
		pathGridConstraint.walkable = true;
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// Each frame this eases the head toward lookAtGoal within a field of view, refreshes line of
	/// sight to the player, tracks the last reachable grid node, and updates the huntable flag.
	/// </summary>
	protected virtual void Update()
	{
		if (lookAtIK != null && lookAtEnabled)
		{
			float timeSinceLookAtCall = Time.time - lastIKCall;
			Vector3 headPos = lookAtIK.solver.head.transform.position;
			
			// Get the goal direction
			Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
			Vector3 forwardDir = forward.normalized;
			Vector3 goal = lookAtGoal - headPos;
			Vector3 goalDir = goal.normalized;
			
			// Get the IK Target direction
			Vector3 targetDir = (lookAtIK.solver.target.position - headPos).normalized;
			
			// Check if we are looking outside of FOV
			Vector3 newGoalDir = goalDir;
			
			float goalAngle = Vector3.Angle(forwardDir, newGoalDir);
			// The limit shrinks as the goal moves up or down: 150 degrees level, 120 degrees
			// straight up or down.
			float maxAngle = Mathf.Lerp(maxBackwardsIKAngle, maxBackwardsIKAngle * 0.8f, Mathf.Abs(newGoalDir.y)); // We reduce max FOV vertically
			
			// Clamp goal direction if out of bounds
			if (goalAngle >= maxAngle)
			{	
				Vector3 distanceDirection = lookAtGoal - headPos;
				float distanceMagnitude = distanceDirection.magnitude;
				
				float angle = maxAngle;
				// If the goal is exactly opposite forward, the cross product is zero and the
				// rotation axis has no defined direction.
				Vector3 axis = Vector3.Cross(forwardDir, newGoalDir);
				newGoalDir = Quaternion.AngleAxis(angle, axis.normalized) * forwardDir;
				
				newGoalDir = newGoalDir.normalized;
				goalAngle = Vector3.Angle(forwardDir, newGoalDir);
				
				lookAtGoal = headPos + newGoalDir * distanceMagnitude;
			}
			
			// Reduce head's speed if out of FOV
			float percentageOfMaxAngle = Mathf.Clamp01 (goalAngle / maxAngle);
			float reductionRatio = 1.0f - percentageOfMaxAngle * percentageOfMaxAngle;
			// Turn rate is 270 degrees per second scaled by 1 - (angle/max)^2, floored at 20%. For
			// example, at half the max angle it turns at 202.5 degrees per second.
			float speed = Time.deltaTime * 270.0f * Mathf.Clamp(reductionRatio, 0.2f, 1.0f);
			
			// When the IK weight is near zero, the target snaps straight to the goal, because 360
			// degrees covers any angle.
			if (lookAtIK.solver.IKPositionWeight < 0.05f)
			{
				speed = 360;
			}
			
	        // Moves the target toward the goal by at most `speed` degrees per frame; the goal itself stays.
			Vector3 targetPosition = lookAtGoal;
	        if (Vector3.Angle(targetDir, newGoalDir) >= speed) 
	        {
				Vector3 distanceDirection = lookAtGoal - headPos;
				float distanceMagnitude = distanceDirection.magnitude;
				
				float angle = speed;
				Vector3 axis = Vector3.Cross(targetDir, newGoalDir);
				newGoalDir = Quaternion.AngleAxis(angle, axis.normalized) * targetDir;
				
				newGoalDir = newGoalDir.normalized;
				goalAngle = Vector3.Angle(forwardDir, newGoalDir);
				
				targetPosition = headPos + newGoalDir * distanceMagnitude;
			}

			// Weight is 1 when in first permanent seconds or if in front of NPC, 0 when out of FOV, linear scale between
			bool isWithinDuration = (timeSinceLookAtCall < 3f || permanentIK);
			
			float visionAngle = maxAngle * 0.7f; // Start turning neck after this angle
			float realAngle = Mathf.Max(Vector3.Angle(forwardDir, goalDir), goalAngle);
			
			percentageOfMaxAngle = Mathf.Clamp01 ( (realAngle - visionAngle) / (maxAngle - visionAngle));
			reductionRatio = 1.0f - percentageOfMaxAngle;
			
			// Weight is 1 up to 70% of maxAngle and drops linearly to 0 at maxAngle, and only
			// while within 3 s of the last SetLookAtTarget call unless permanent.
			float destinationWeight = isWithinDuration ? 1 * reductionRatio : 0;
			// Weight changes by at most -5 or +0.75 per second, so the head lets go fast and takes
			// hold slowly.
			float	headLookAtWeight = lookAtIK.solver.IKPositionWeight + Mathf.Clamp( destinationWeight - lookAtIK.solver.IKPositionWeight, -Time.deltaTime * 5.0f, Time.deltaTime * 0.75f);
			
			// Update destination
			lookAtIK.solver.target.position = targetPosition;
			// How much weighting for neck movement
			lookAtIK.solver.IKPositionWeight = Mathf.Clamp01(headLookAtWeight);
		}
		else if (lookAtIK != null)
		{
			// Reset IK weight
			lookAtIK.solver.IKPositionWeight = Mathf.Clamp01(lookAtIK.solver.IKPositionWeight - (Time.deltaTime * 10.0f));
		}
		
		// Check if the NPC can "sense" the player (unobstructed line-of-sight)
		bool playerInSight = false;
		// The player's own object skips this check; other characters sense the player only within
		// 30 units and less than two step heights of vertical difference.
		if (gameObject.layer != LayersAndTags.Player_Layer)
		{
			Vector3 toPlayer = PlayerCharacter.transform.position - transform.position;
			float playerDistance = toPlayer.magnitude;
			float heightDifference = Mathf.Abs(toPlayer.y);
			
			if (playerDistance < 30 && heightDifference < Movement.maxStepHeight * 2)
			{
				RaycastHit hit = new RaycastHit();
				Vector3 headTop = transform.position + Vector3.up * (Movement.ScaledRadius + Movement.maxStepHeight);
				
				// The sphere starts above the head, so thin low obstacles do not block sight; any
				// hit on a stopping layer means the player is not in sight.
				playerInSight = !Physics.SphereCast(headTop, Movement.ScaledRadius, toPlayer, out hit, playerDistance, LayersAndTags.AllStoppingLayers_Mask);
			}
		}

		// End of (in sight) check
		playerChargable.IsTrue = playerInSight;
		IsWalking.IsTrue = isWalking;
		
		// Check if we are in reach of a walkable grid node we can walk to
		if (AstarPath.active != null)
		{
			// We need to check if we are on the same island and on the same node rather than just near one
			bool notNearAnyNode = true;
			NNInfo nnNode = AstarPath.active.GetNearest (transform.position, pathGridConstraint);
			if (nnNode.node != null)
			{
				// Once a node is known, a node in a different area is only accepted when
				// AlwaysStayOnGrid is off, so the character stays on its first island.
				if (lastValidNode == null)
				{
					lastValidNode = nnNode.node;
					notNearAnyNode = false;
				}
				else if (nnNode.node.Area == lastValidNode.Area
					|| !AlwaysStayOnGrid)
				{
					lastValidNode = nnNode.node;
					notNearAnyNode = false;
				}
			}

			// Should we teleport the character if they are out of reach?
			if (AlwaysStayOnGrid)
			{
				OutOfBounds.IsTrue = notNearAnyNode;
				
				// After 5 s continuously off the grid, teleport 1 unit above the last valid node
				// and clear momentum so the character doesn't fly off.
				if (OutOfBounds.TimeTrueFor > 5f && lastValidNode != null)
				{
					transform.position = (Vector3)lastValidNode.position + Vector3.up;
					
					// Reset rigidbody velocity
					Rigidbody body = GetComponent<Rigidbody>();
					if (body != null)
					{
						body.velocity = Vector3.zero;
					}
				}			
			}
			
			// Update the isHuntable/GoToPlayer conditions so that the player can only be hunted when it is possible to path from the player's position to the same patch as the AI's
			NNInfo nnNode_Player = AstarPath.active.GetNearest (PlayerCharacter.transform.position, pathGridConstraint);
			// A player more than 1 unit from the nearest walkable node counts as off the grid.
			bool playerFarFromNode = (nnNode_Player.clampedPosition - PlayerCharacter.transform.position).magnitude > 1 // Allow a bit of wiggle room as lazy node placement around the map will trigger Chase states otherwise
									|| nnNode_Player.node == null;
			
			if (lastValidNode != null && !playerFarFromNode)
			{
				// The player is only reachable when on the same graph and area as the character.
				playerFarFromNode = lastValidNode.GraphIndex != nnNode_Player.node.GraphIndex
									|| lastValidNode.Area != nnNode_Player.node.Area;
			}
			
			playerIsHuntable.IsTrue = (!playerFarFromNode || playerChargable.IsTrue) 	// Meh, we need to check both transitions to perform chase/charge, so ensure we only perform one of these actions by relying on the other state to avoid a race condition
										&& !GameManager.Instance.PlayerOccupied 		// Player can't be cornered if they are busy (in a cutscene/dialogue)
										&& GlobalVariables.Instance.GetValue("PlayerInSafeZone") == 0; // Player can't be cornered if they are in a safe zone
		}
	}

	public virtual void Die()
	{
		Debug.LogError(name + " Die() in Character base not implemented");
	}
	
	public void SetLookAtTarget(Vector3 target, bool permanent = false)
	{
		lookAtGoal = target;
		lastIKCall = Time.time;
		permanentIK = permanent;
	}
	
	public void SetLookAtEnabled(bool enabled)
	{
		lookAtEnabled = enabled;
	}
	
	/// <summary>
	/// Sees the target within 20 units, 90 degrees either side of forward (a 180 degree cone), with
	/// no blocking geometry on a ray from the character's origin.
	/// </summary>
	public virtual bool CanSeeObject(GameObject target)
	{
		// Next step is to check if the target is within its line of sight (do an angle check and cast to target to see if it's visible)
		int fov = 90; // A line from transform.pos + (transform.FOV * 0.5) to transform.pos - (transform.FOV * 0.5) must be in view			
				
		int sightDistance = 20;
		Vector3 towardsEnemy = target.transform.position - gameObject.transform.position; // A vector from target to our transform, the angle between this vector and transform.forward must be less than FOV/2
		float dot = Vector3.Dot(towardsEnemy.normalized, gameObject.transform.forward);
		float angle = Mathf.Acos(Mathf.Clamp(dot, -1f, 1f)) * Mathf.Rad2Deg;

		LayerMask mask = LayersAndTags.Default_Mask | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.Terrain_Mask;
		
		float visibleDistance = towardsEnemy.magnitude;
		if (angle <= fov && visibleDistance < sightDistance && !Physics.Raycast(transform.position, towardsEnemy, visibleDistance, mask))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public bool IsPointAccessible(Vector3 point)
	{
		// Uses lastValidNode without a null check, so this is only meaningful after Update has
		// found a node.
		NNInfo nnNode = AstarPath.active.GetNearest (point, pathGridConstraint);
		if (nnNode.node != null && nnNode.node.GraphIndex == lastValidNode.GraphIndex && nnNode.node.Area == lastValidNode.Area)
		{
			return true;
		}
		
		return false;
	}

	#region Pathfinding
	/// <summary>
	/// Fires any pending callback with Interrupted before stopping the coroutines, so whoever
	/// started the move always gets exactly one callback.
	/// </summary>
	public void StopWalking()
	{
		// On different behaviours, ensure that current behaviour can no longer continue:
		// We need to reset the callbacks for move tasks (that depend on character actually moving to end point/reaching timeout) and the path following co-routine.

		// Properly end the active path coroutine; the callback is cleared before it runs, so a MoveTo from it can't call it again
		if (traversePathCallback != null)
		{
			TraversePathEndDelegate callback = traversePathCallback;
			traversePathCallback = null;
			callback(MoveCompleteStatus.Interrupted, 0, 0, 0f, Vector3.zero);
		}

		if (pathTraveler != null)
		{
			StopCoroutine (pathTraveler);
		}

		if (pointTraveler != null)
		{
			StopCoroutine (pointTraveler);
		}
		
		// Stop animation
		gamepad.SetMovementInput(Vector3.zero);
		isWalking = false;
		PathProgress = 0f;
	}
	
	// endDelegate is a delegate that will be called when the character stops walking, contains a MoveCompleteStatus
	public virtual void MoveTo(Vector3 endPoint, float inputSpeed = 1.0f, float inputSprint = 0f, TraversePathEndDelegate callback = null, bool waitForInput = false)
	{
		// Stop following the current path
		StopWalking();

		// Set new callback and run time variables
		traversePathCallback = callback;
		InputWeight = inputSpeed;
		SprintWeight = inputSprint;
		isWalking = true;
		
		// Find the path, then follow it using TraversePath
		pathfinder.StartPath(transform.position, endPoint, MoveToPathFound, GraphMask);
	}

	private void MoveToPathFound(Path _p)
	{
		if (!isWalking)
		{
			return;
		}

		ABPath p = _p as ABPath;
		if (p == null)
			throw new System.Exception("This function only handles ABPaths, do not use special path types");
		
		// Path couldn't be calculated of some reason.
		// More info in p.errorLog (debug string)
		if (p.error)
		{
			Debug.LogWarning(name + ": " + p.errorLog);
			
			if (traversePathCallback != null)
			{
				traversePathCallback( MoveCompleteStatus.FailedToFindPath, 0, 0, 0f, Vector3.zero );
			}
			
			traversePathCallback = null;
			isWalking = false;
		}
		else
		{
			pathToFollow = p;
			List<Vector3> vectorPath = pathToFollow.vectorPath;
			
			pathTraveler = StartCoroutine(TraversePath(vectorPath));
		}
	}

	public IEnumerator TraversePath ( List<Vector3> points )
	{
		if (InputWeight <= 0)
		{
			Debug.LogWarning("TraversePath, travelSpeed is 0, not going to move.");
		}
		
		bool timedOut = false; // If enemy takes too long, stop it walking and signal completion (fail)
		float startTime = Time.time;

		int closestIndex = 0;
		int lastIndex = 0; // Last index for reverse traversal in abort case
		
		float timeoutCounter = 0;
		
		while (!timedOut)
		{
			lastIndex = closestIndex;
			
			// Check for the best segment of line to traverse right now
			float closestDistance = float.MaxValue;
			
			for (int i = 0; i < points.Count; i++)
			{
				Vector3 toPoint = (points[i] - transform.position);
				float distance = toPoint.magnitude;
				
				if (distance < closestDistance)
				{
					closestDistance = distance;
					closestIndex = i;
				}
			}

			// The last point only counts once the character has passed it along the last segment
			if (closestIndex == points.Count - 1 && closestIndex > 0 && Vector3.Dot(points[closestIndex] - transform.position, points[closestIndex] - points[closestIndex - 1]) > 0f)
			{
				closestIndex--;
			}

			// Progress counts the nearest point as reached. For example, nearest index 2 of 5
			// points gives 0.6.
			PathProgress = (closestIndex + 1 * 1.0f) / (points.Count * 1.0f);
			
			// Timeout to handle hopping back and forth when blocking
			// (jitter back and forth between close enough next two nodes, which
			// are close to one another when blocking, 
			// ie, target is really close to a wall and we push back)
			// We need a fallback in that case since the calculated path to the character will never reach the target
			if (lastIndex == closestIndex)
			{
				timeoutCounter += Time.deltaTime;
			}
			else
			{
				timeoutCounter = 0;
			}
		
			int nextIndex = Mathf.Clamp(closestIndex + 1, 0, points.Count - 1);
			
			// Flat area to keep calculations to 2D
			Vector3 nextPoint = points[nextIndex];
			Vector3 fromPoint = points[closestIndex];
			
			nextPoint.y = transform.position.y;
			fromPoint.y = transform.position.y;

			// Point on line segment is magnet pos, so move towards this point
			Vector3 posOnSegment = TUtilities.ClosestPointOnLine(fromPoint, nextPoint, transform.position);
			// Nudging 0.01 units along the segment keeps the pull moving forward instead of
			// stalling on the projection.
			posOnSegment += (nextPoint - fromPoint).normalized * 0.01f;
			
			// If character is far off the line, reset to allow him to move towards it
			if ((transform.position - posOnSegment).sqrMagnitude > 1.0f)
			{
				fromPoint = transform.position;
			}
			
			Vector3 directionToPoint = Vector3.ProjectOnPlane(nextPoint - fromPoint, Vector3.up);
			
			directionToPoint.Normalize();
			
			SetMovement(directionToPoint * InputWeight, SprintWeight, SneakWeight);
			
			// End the path once the last point is reached
			if (closestIndex == (points.Count - 1))
			{
				break;
			}

			// End of for loop, that's all possible checks. If we haven't aborted now, the character is still traversing path
			// Alert if character times out
			if (timeoutCounter > moveToTimeOutLimit)
			{
				timedOut = true;
			}
			
			Vector3 toMagnet = posOnSegment - transform.position;
			Vector3 toMagnetDir = toMagnet.normalized;
			float toMagnetDist = toMagnet.magnitude;
			// Pulls the character toward the line at up to 0.5 units per second, never
			// overshooting.
			transform.position += (toMagnetDir) * Mathf.Min(Time.deltaTime * 0.5f, toMagnetDist);

			// Draw movement vector
			float cross = 0.3f;
			Debug.DrawLine(transform.position, transform.position + directionToPoint, Color.blue);
			Debug.DrawLine(nextPoint + new Vector3(-cross, cross, cross), nextPoint + new Vector3(cross, cross, -cross), Color.cyan);
			Debug.DrawLine(nextPoint + new Vector3(-cross, cross, -cross), nextPoint + new Vector3(cross, cross, cross), Color.cyan);

			yield return new WaitForEndOfFrame();
		}

		TraversePathEndDelegate callback = traversePathCallback;
		traversePathCallback = null;

		// The callback was already cleared, so this only stops input and coroutines without an
		// Interrupted call, and before the callback, so a move it starts goes on.
		StopWalking();

		if (callback != null)
		{
			// Callback with time and status
			callback(timedOut ? MoveCompleteStatus.Timeout : MoveCompleteStatus.Finished, closestIndex, points.Count, Time.time - startTime, points[points.Count - 1]);
		}
	}
	#endregion

	#region Direct to point
	public void GoToPoint(Vector3 point)
	{
		StopWalking();
		// Get a dummy transform to do the plotting
		if (dummyPointTransform == null)
		{
			// One helper object is reused per character for point targets.
			dummyPointTransform = new GameObject().transform;
			dummyPointTransform.name = "HelperTransform (" + name + ")";
		}
		
		dummyPointTransform.position = point;
		
		pointTraveler = StartCoroutine(DirectToPoint( dummyPointTransform, true ) );
	}
	
	// The helper object of GoToPoint is not a child, so it goes with the character.
	protected virtual void OnDestroy()
	{
		if (dummyPointTransform != null)
		{
			Destroy(dummyPointTransform.gameObject);
		}
	}
	
	public void GoToTransform(Transform t, bool stopwhenclose = true)
	{
		StopWalking();

		pointTraveler = StartCoroutine(DirectToPoint( t, stopwhenclose ));
	}
	
	protected IEnumerator DirectToPoint(Transform t, bool stopwhenclose = true)
	{
		bool traveling = true;
		while (traveling)
		{
			float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(t.position.x, t.position.z));
			
			// Distance is measured flat on x/z; with stopwhenclose false the coroutine never ends
			// on its own.
			if (stopwhenclose && distance < CloseEnoughDistance)
			{
				traveling = false;
				gamepad.SetMovementInput(Vector3.zero);
			}
			else
			{
				Vector3 toTravelPoint = t.position - transform.position;
				Vector3 directionToTravel = Vector3.ProjectOnPlane(toTravelPoint, Vector3.up);
				
				directionToTravel.Normalize();
				
				SetMovement(directionToTravel * InputWeight, SprintWeight, SneakWeight);
				
				yield return new WaitForEndOfFrame();
			}
		}
	}
	#endregion

	public void SetMovement(Vector3 movement, float sprintAmount = 0, float sneakAmount = 0)
	{
		gamepad.SetMovementInput(movement);
		gamepad.SprintValue = sprintAmount;
		// SprintWeight and SneakWeight can be set in parallel, but a constant walk wants neither, also overwrite weighting to get pure trapezoidal shape in case of overloading
		gamepad.SneakValue = sneakAmount;
	}
}
