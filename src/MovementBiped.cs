using System;
using UnityEngine;

/// <summary>
/// Moves a two-legged body by its VirtualGamepad: walk, sprint and sneak speeds, turning toward
/// the movement or a lock-on target, and following the ground a step up or down.
/// </summary>
public class MovementBiped : MonoBehaviour
{
	[Serializable]
	public class BehaviourOptions
	{
		// While on, the body faces lockOnTarget instead of the way it moves.
		public bool lockOn;
		public GameObject lockOnTarget;
	}

	[Serializable]
	public class OutputInfo
	{
		public float sprintAmount;
		public float crouchAmount;
		public bool sliding;
	}

	public BehaviourOptions behaviourOptions = new BehaviourOptions();
	public OutputInfo outputInfo = new OutputInfo();

	// Speeds in units per second.
	public float walkSpeed = 1.5f;
	public float sprintSpeed = 4.5f;
	public float sneakSpeed = 0.8f;
	public float slideSpeed = 3f;
	// Sprint and crouch blend in and out by this much per second.
	public float blendSpeed = 4f;
	// How quickly the body turns to its facing; 10 closes most of the gap in a tenth of a second.
	public float turnSharpness = 10f;
	// Speed factor while movement is limited, e.g. wading.
	public float limitedSpeedMultiplier = 0.5f;
	public float maxStepHeight = 0.3f;
	// Ground steeper than this, in degrees, slides the body down.
	public float slopeLimit = 45f;

	public CapsuleCollider capsule;

	private VirtualGamepad gamepad;
	private Animator animator;
	private Rigidbody body;
	private bool limited;

	public float ScaledRadius
	{
		get { return capsule.radius * Mathf.Max(capsule.transform.lossyScale.x, capsule.transform.lossyScale.z); }
	}

	public float ScaledHeight
	{
		get { return capsule.height * capsule.transform.lossyScale.y; }
	}

	public Vector3 CenterPos
	{
		get { return capsule.transform.TransformPoint(capsule.center); }
	}

	public Vector3 BottomPos
	{
		get { return CenterPos - Vector3.up * (ScaledHeight * 0.5f); }
	}

	public Vector3 TopPos
	{
		get { return CenterPos + Vector3.up * (ScaledHeight * 0.5f); }
	}

	void Awake()
	{
		if (capsule == null)
		{
			capsule = GetComponent<CapsuleCollider>();
		}
		gamepad = GetComponent<VirtualGamepad>();
		animator = GetComponentInChildren<Animator>();
		body = GetComponent<Rigidbody>();
	}

	// Switched off (reading, the map, a lock), the body stops instead of sliding on.
	void OnDisable()
	{
		if (body != null)
		{
			body.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Limited movement is slower and allows no sprint.
	/// </summary>
	public void LimitMovement(bool limit)
	{
		limited = limit;
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		Vector3 input = Vector3.ProjectOnPlane(gamepad.MovementInput, Vector3.up);
		if (input.sqrMagnitude > 1f)
		{
			input.Normalize();
		}
		float amount = input.magnitude;

		// Sprint counts only while moving; sneaking crouches even standing still.
		float sprintGoal = limited ? 0f : Mathf.Clamp01(gamepad.SprintValue) * amount;
		float crouchGoal = Mathf.Clamp01(gamepad.SneakValue);
		outputInfo.sprintAmount = Mathf.MoveTowards(outputInfo.sprintAmount, sprintGoal, blendSpeed * deltaTime);
		outputInfo.crouchAmount = Mathf.MoveTowards(outputInfo.crouchAmount, crouchGoal, blendSpeed * deltaTime);

		float speed = Mathf.Lerp(walkSpeed, sprintSpeed, outputInfo.sprintAmount);
		speed = Mathf.Lerp(speed, sneakSpeed, outputInfo.crouchAmount);
		if (limited)
		{
			speed *= limitedSpeedMultiplier;
		}
		Vector3 velocity = input * speed;

		// Ground within a step above or below the feet is followed.
		outputInfo.sliding = false;
		RaycastHit hit;
		if (Physics.Raycast(transform.position + Vector3.up * maxStepHeight, Vector3.down, out hit, maxStepHeight * 2f, LayersAndTags.AllWalkableLayers_Mask))
		{
			Vector3 position = transform.position;
			position.y = hit.point.y;
			transform.position = position;
			if (Vector3.Angle(hit.normal, Vector3.up) > slopeLimit)
			{
				outputInfo.sliding = true;
				velocity += Vector3.ProjectOnPlane(Vector3.down, hit.normal).normalized * slideSpeed;
			}
		}

		// A body that physics moves is given the velocity; otherwise the transform moves.
		if (body != null && !body.isKinematic)
		{
			body.velocity = velocity;
		}
		else
		{
			transform.position += velocity * deltaTime;
		}

		Vector3 facing = input;
		if (behaviourOptions.lockOn && behaviourOptions.lockOnTarget != null)
		{
			facing = Vector3.ProjectOnPlane(behaviourOptions.lockOnTarget.transform.position - transform.position, Vector3.up);
		}
		if (facing.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(facing), Mathf.Clamp01(turnSharpness * deltaTime));
		}

		// Forward is 1 at a full walk and 2 at a full sprint.
		if (animator != null)
		{
			animator.SetFloat("Forward", amount * (1f + outputInfo.sprintAmount));
		}
	}
}
