/*
 * Makes a light flicker by jittering its intensity, range and local position around their starting
 * values each frame. Start records the originals and creates one alternating smooth random for
 * intensity and range, plus three more for the position axes, all timed by flickerInterval.
 */
using UnityEngine;

public class FN_LivingLight : MonoBehaviour 
{
#region MEMBER VARIABLES

	private Light lightSource;
	public Vector2 flickerInterval = new Vector2(0.15f,0.25f);

	private SmoothRandom randomValue;
	private SmoothRandom randomX;
	private SmoothRandom randomY;
	private SmoothRandom randomZ;

	public float randomIntensity = 0.075f;
	public float randomRange = 0.0f;
	public float randomPosition = 0.03f;

	private float originalIntensity;
	private float originalRange;
	private float currentIntensity;
	private float currentRange;

	private Vector3 originalPosition = Vector3.zero;
	private Vector3 currentPosition = Vector3.zero;

#endregion //MEMBER VARIABLES

#region MONOBEHAVIOUR METHODS

	void Start ()
	{
		lightSource = GetComponent<Light>();
		originalIntensity = lightSource.intensity;
		originalRange = lightSource.range;
		originalPosition = transform.localPosition;

		randomValue = new SmoothRandom(SmoothRandom.Mode.ALTERNATE_DIRECTION, flickerInterval);
		randomX = new SmoothRandom(SmoothRandom.Mode.TOTAL_RANDOM, flickerInterval );
		randomY = new SmoothRandom(SmoothRandom.Mode.TOTAL_RANDOM, flickerInterval );
		randomZ = new SmoothRandom(SmoothRandom.Mode.TOTAL_RANDOM, flickerInterval );
	}
	
	void Update ()
	{
		// Intensity and range share one random source; randomRange defaults to 0, which leaves the
		// range at its original value.
		currentIntensity = originalIntensity + randomValue.GetPlusMinusRandom()*randomIntensity;
		currentRange = originalRange + randomValue.GetPlusMinusRandom()*randomRange;
		// Offsets are measured from the recorded local position each frame and never accumulate,
		// so the light does not drift away from its start.
		currentPosition = originalPosition + new Vector3( randomX.GetPlusMinusRandom(), randomY.GetPlusMinusRandom(), randomZ.GetPlusMinusRandom() )*randomPosition;
		lightSource.intensity = currentIntensity;
		lightSource.range = currentRange;
		transform.localPosition = currentPosition;
	}

#endregion //MONOBEHAVIOUR METHODS
}
