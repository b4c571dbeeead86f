/*
 * Throws the flashlight away from the camera on death and turns the camera into a chase camera
 * that follows it. Awake disables CameraControl, records the camera's pose and the death point,
 * launches the rigidbody, and stops it colliding with nearby player and enemy colliders. Update
 * then eases the camera toward a spot beside the flashlight and turns it to face the flashlight.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FN_DeathFlashlightControl : MonoBehaviour {
#region MEMBER VARIABLES
	public Vector3 deathPosition;
	private Vector3 camPos = Vector3.zero;
	private Vector3 camPosVelocity = Vector3.zero;
	private Vector3 camForward = Vector3.zero; 
	private Vector3 camForwardVelocity = Vector3.zero; 

	private CameraControl camScript;
	private Rigidbody body;
	private Collider myCollider;
	private float timeStart;
	private RaycastHit rayHit = new RaycastHit();
#endregion //MEMBER VARIABLES
	// Use this for initialization
	public void Awake () 
	{
		this.deathPosition = this.transform.position;
		body = GetComponent<Rigidbody>();
		myCollider = GetComponent<Collider>();

		camScript = FindObjectOfType<CameraControl>();
		camScript.enabled = false;
		camPos = camScript.transform.position;
		camForward = camScript.transform.forward;

		// Launch velocity is 6 up, 4 against the camera's flat forward and 6 toward the camera's
		// left; the torques tip the flashlight over and give it a random twist.
		body.velocity = Vector3.up*6;
		body.velocity += Vector3.ProjectOnPlane(camForward, Vector3.up).normalized*-4;
		body.velocity += camScript.transform.right*-6;
		body.AddTorque(this.transform.right*-1000);
		body.AddTorque(this.transform.up*1000*Random.Range(-1f, 1f));
		//collide with level properly
		var colliders = new System.Collections.Generic.List<Collider>();
		// Only colliders within 5 units on the player or enemy layers are ignored, so the
		// flashlight still hits level geometry.
		colliders.AddRange(Physics.OverlapSphere(this.transform.position, 5f, LayersAndTags.Player_Mask | LayersAndTags.Enemy_Mask));
		foreach (var col in colliders) {
			Physics.IgnoreCollision(col, myCollider);
		}
		// A new material with 0.8 friction and 0.5 bounciness replaces the collider's own, so the
		// flashlight bounces and then settles.
		PhysicMaterial material = new PhysicMaterial();
		material.dynamicFriction = 0.8f;
		material.staticFriction = 0.8f;
		material.bounciness = 0.5f;
		myCollider.material = material;
		timeStart = Time.timeSinceLevelLoad;
		
	}
	
	// Update is called once per frame
	public void Update () 
	{
		float timeNow = Time.timeSinceLevelLoad - timeStart;

		//offset the camera's position based on the flashlight's position
		Vector3 bodyToDeath = deathPosition - this.transform.position;
		bodyToDeath = Vector3.ProjectOnPlane(bodyToDeath, Vector3.up);
		Vector3 bodyToDeathDir = bodyToDeath.normalized;
		// The camera target sits one unit above the flashlight, one unit horizontally toward the
		// death point and half a unit to the side.
		Vector3 camDiff = bodyToDeathDir + Vector3.up;
		camDiff += Vector3.Cross(Vector3.up, bodyToDeathDir).normalized*.5f;//from side camera
		// Smoothing time drops from 1 second at the start to 0.2 after 0.4 seconds, so the camera
		// lags at first and then follows closely.
		var camMoveTime = Mathf.Clamp(1-timeNow*2, 0.2f, 1);
		camPos = Vector3.SmoothDamp(camPos, this.transform.position + camDiff, ref camPosVelocity, camMoveTime);
		camScript.transform.position = camPos;

		Vector3 camToBody = this.transform.position-camPos;
		// The smoothed vector is not normalised here; assigning it to transform.forward does that.
		camForward = Vector3.SmoothDamp(camForward, camToBody, ref camForwardVelocity, 0.2f);
		camScript.transform.forward = camForward;
	}
}
