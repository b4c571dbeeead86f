/*
 * Publishes this object's position, strength and radius each frame as the global shader values
 * _obsPosition and _obsDistance.
 */
using UnityEngine;

public class GrassBend : MonoBehaviour
{
	public Transform Avoider;

	public float Strength = 2;

	public float Distance = 1.5f;

	private void Awake()
	{
		// Avoider is overwritten with this transform, so any value set in the inspector is
		// replaced.
		Avoider = transform;

		UpdateValues( Vector3.zero, Strength, Distance );
	}

	private void Update()
	{
		UpdateValues( Avoider.position, Strength, Distance );
	}

	private void UpdateValues( Vector3 position, float strength, float radius )
	{
		// Strength rides in the alpha channel of the position colour.
		Shader.SetGlobalColor( "_obsPosition", new Color( position.x, position.y, position.z, strength ) );
		Shader.SetGlobalFloat( "_obsDistance", radius );
	}
}
