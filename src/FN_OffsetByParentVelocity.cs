/*
 * Keeps this object at its starting offset from a parent transform and pushes it further along the
 * parent's smoothed velocity, so it leads or trails as the parent moves. The offset and last
 * position are captured on the first Update that runs with a parent, not in Start.
 */
using UnityEngine;

public class FN_OffsetByParentVelocity : MonoBehaviour 
{
#region MEMBER VARIABLES
	public Transform parent;
	public float offsetAmount = 1;
	public bool lockY = true;
	private bool initialized = false;

	private Vector3 originalOffset = Vector3.zero;
	private Vector3 lastPosition = Vector3.zero;
	private Vector3 newVelocity = Vector3.zero;
	private Vector3 smoothVelocity = Vector3.zero;
	private Vector3 smoothVelocityVelocity = Vector3.zero;
	private float smoothingDelay = 0.1f;
#endregion //MEMBER VARIABLES
	// Use this for initialization
	void Start ()
	{
		if( parent == null ) { parent = this.transform.parent; }
	}

	// Update is called once per frame
	void Update ()
	{
		// A zero deltaTime, as when paused, would divide by zero below, so that frame is skipped.
		if( Time.deltaTime > 0 && parent != null )
		{
			if( initialized == false ) { Initialize(); }

			newVelocity = (parent.position - lastPosition)/Time.deltaTime;

			lastPosition = parent.position;

			if( lockY )
			{
				newVelocity.y = 0;
			}

			smoothVelocity = Vector3.SmoothDamp( smoothVelocity, newVelocity, ref smoothVelocityVelocity, smoothingDelay );
			// Example: offsetAmount 1 and a steady 3 units per second along x put the object 3
			// units past its rest offset along x; a negative offsetAmount makes it lag.
			this.transform.position = parent.position + originalOffset + smoothVelocity*offsetAmount;
		}
	}

	void Initialize()
	{
		initialized = true;
		originalOffset = this.transform.position - parent.position;
		lastPosition = parent.position;
	}
}
