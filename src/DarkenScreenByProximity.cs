/*
 * Fades the first screen overlay in as the player nears this object, and sends TriggerEvent once
 * the overlay is fully opaque. Update measures the distance to the nearest point on the box
 * collider's bounds, or to the object's position if there is no box collider.
 */
using UnityEngine;

public class DarkenScreenByProximity : MonoBehaviour
{
#region MEMBER VARIABLES
	private bool triggered = false;

	public GameObject player;

	public float fadingStartDist = 7f;
	BoxCollider box;

	public string requiredVariable = string.Empty;
#endregion // MEMBER VARIABLES

	// Use this for initialization
	void Start()
	{
		box = GetComponent<BoxCollider> ();

		if( player == null )
		{
			Debug.LogError( "Player wasn't assigned." );
			player = GameObject.FindGameObjectWithTag( "Player" );
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if( player != null)
		{
			Vector3 closest = transform.position;
			if (box != null)
				closest = box.ClosestPointOnBounds(player.transform.position);
			var dist = (closest - player.transform.position).magnitude;

			if (dist <= fadingStartDist)
			{
				var maxvalue = 0f;
				// If the named global variable is not positive, the cap stays 0, so the overlay is
				// held transparent and the event cannot fire.
				if (string.IsNullOrEmpty(requiredVariable) || GlobalVariables.Instance.GetValue(requiredVariable) > 0)
				{
					maxvalue = 1f;
				}


				var distRatio = Mathf.Clamp01(dist/fadingStartDist);
 				distRatio = 1 - distRatio;
				// Example: with fadingStartDist 7, dist 0.7 gives ratio 0.1, inverted to 0.9,
				// scaled to 0.99; full opacity needs dist of about 0.64 or less.
				distRatio = Mathf.Clamp(distRatio * 1.1f, 0, maxvalue);
				
				OverlayImages.Instance.allOverlays[ 0 ].opacity = distRatio;

				if( distRatio >= 1 && triggered == false )
				{
					gameObject.SendMessage( "TriggerEvent" );
					triggered = true;
				}
			}
		}
	}
}
