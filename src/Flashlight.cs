/*
 * Toggles a flashlight from a gamepad button and keeps several systems in step with that state:
 * the spot light and glass emission, a movement lock-on flag, camera distance and offsets, and the
 * weights of an aim IK solver and an animator arm layer. While lit, it casts a fan of rays each
 * frame and moves shadowless point lights to where they hit, giving a rough bounce-light effect.
 * TurnOn is the one place that changes the lit state. Update reads input, then refreshes the
 * bounce lights, the arm weights and the beam cosine that ShiningOnObject tests against.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

[RequireComponent(typeof(VirtualGamepad))]
public class Flashlight : MonoBehaviour 
{
	public bool StartWithFlashlight = true;
	private bool activated = false;
	public bool Activated
	{
		get { return activated; }
		// Setting the property goes through TurnOn, so it also plays the on or off sound when the
		// state changes.
		set { TurnOn (value); }
	}
	public Light lightSource;
	public GameObject MeshHolder;
	public Renderer glassRenderer;

	private VirtualGamepad gamepad;

	[System.Serializable]
	public class ArmOptions
	{
		public AimIK flashlightIK;
		public Animator animator;

		public float ikAngleLimit = 140f;
		public float ikSmoothTime = 0.1f;
		public float sprintIKMultiplier = 0.4f;

		public int armLayer = 1;
		public float animatorSmoothTime = 0.2f;
		public float sprintAnimatorMultiplier = 0.2f;
	}
	public ArmOptions armOptions;

	[System.Serializable]
	public class CameraOptions
	{
		public float maxDistanceAdd = -0.2f;
		public float heightOffsetAdd = 0.1f;
		public Vector2 horizontalOffsetAdd = Vector2.zero;
	}
	public CameraOptions cameraOptions;

	[System.Serializable]
	public class FakeGISettings
	{
		public bool useFakeGI = true;
		public bool useBounceIntensity;
		public LayerMask hitMask;

		public float checkAngle = 30f;
		/// <summary>
		/// Together with circleIterations this sets the probe count: 3 and 8 give (3-1)*8+1 = 17
		/// probe lights.
		/// </summary>
		public int spreadIterations = 3;
		public int circleIterations = 8;
		public float intensityMultiplier = 1f;
		public float rangeMultiplier = 0.5f;
		public float probeExtraDistance = 0.1f;
	}
	public FakeGISettings fakeGISettings;

	[System.Serializable]
	public class ShineOnCheckSettings
	{
		public float spotAngleCheckFactor = 0.5f;
		/// <summary>
		/// Start overwrites this with LayersAndTags.AllSeeableLayers_Mask, so the inspector value
		/// is not used at run time.
		/// </summary>
		public LayerMask lightSeeBlockLayers = 1;
	}
	public ShineOnCheckSettings shineOnCheckSettings;

	///////////// Private

	private float flashlightBeamCos = 0f;

	private class GIProbe
	{
		public Light light;
		public float smoothDistance;
		public float smoothVelocity;
	}

	private Cubemap probeCookie;

	private MovementBiped movementScript;
	private CameraControl cameraScript;
	/// <summary>
	/// True while the cameraOptions offsets are applied, so TurnOn adds them and removes them
	/// exactly once per state change.
	/// </summary>
	private bool cameraAltered;

	private float ikWeight;
	private float ikWeightVelocity;

	private float animatorWeight;
	private float animatorWeightVelocity;

	private float storedCamPitchTop, storedCamPitchBottom;
    private bool playerHasControl = true;

    // Use this for initialization
    void Awake () 
	{
		gamepad = GetComponent<VirtualGamepad>();

		movementScript = GetComponent<MovementBiped>();
		cameraScript = FindObjectOfType<CameraControl>();

		if (glassRenderer != null) glassRenderer.sharedMaterial.EnableKeyword("_EMISSION");
	}

	void OnDisable()
	{
		TurnOn (false, false);
		MeshHolder.SetActive (false);
		// A deltaTime of 10 seconds is far beyond the smooth times, so SmoothDamp lands on its
		// goal at once and the arm weights snap to off instead of fading.
		UpdateArm (10f);
	}

	void OnEnable()
	{
		TurnOn (false, false);
		MeshHolder.SetActive (true);
		UpdateArm (10f);
	}

	void Start () 
	{
		if (lightSource == null) Debug.LogError("Please link the tip of the flashlight(Light emitter) to the LightObject property");

		InitializeProbeCookie();

		shineOnCheckSettings.lightSeeBlockLayers = LayersAndTags.AllSeeableLayers_Mask;

		// activated is already false here, so no sound plays despite useSound; the call only
		// brings the light, probes, camera and lock-on into the off state.
		TurnOn(false, true);

		if (!StartWithFlashlight) enabled = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if (gamepad.FlashlightButton && playerHasControl && !GameManager.Instance.GamePaused && !GameManager.Instance.PlayerOccupied)
		{
			TurnOn(!activated);
		}

		FakeGI();

		UpdateArm(Time.deltaTime);
		// Computed after FakeGI and UpdateArm; ShiningOnObject uses this value until the next
		// frame.
		flashlightBeamCos = Mathf.Cos((lightSource.spotAngle*shineOnCheckSettings.spotAngleCheckFactor) * Mathf.Deg2Rad);
	}

	public void TurnOn(bool on, bool useSound = true)
	{
		lightSource.gameObject.SetActive(on);

		if (on != activated)
		{
			if (useSound)
			{
				UnfabricManager.PlayEvent((!on)?"FlashlightOff":"FlashlightOn", lightSource.gameObject);
			}
		}

		activated = on;

		if (glassRenderer != null)
		{
			// Warm white scaled by 2.5 when lit and black when off; the same colour goes to the
			// material and to DynamicGI, so realtime GI sees the glow too.
			Color emissiveColor = (new Color(1f,0.95f,0.9f))*((!activated)?0f:2.5f);
			glassRenderer.sharedMaterial.SetColor("_EmissionColor",emissiveColor);
			DynamicGI.SetEmissive(glassRenderer, emissiveColor);
		}

		foreach (GIProbe probe in GIProbes)
		{
			if (probe.light != null) probe.light.gameObject.SetActive(on);
		}

		if (movementScript != null)
		{
			movementScript.behaviourOptions.lockOn = on;
		}

		if (cameraScript != null)
		{
			// Offsets are added on turning on and subtracted on turning off: with maxDistanceAdd
			// at -0.2 the camera sits 0.2 closer while lit. The pitch multipliers are saved and
			// forced to 1 while lit, then restored.
			if (on != cameraAltered)
			{
				cameraScript.maxDistance += cameraOptions.maxDistanceAdd * ((!on)?-1f:1f);
				cameraScript.offsetOptions.heightOffset += cameraOptions.heightOffsetAdd * ((!on)?-1f:1f);
				cameraScript.offsetOptions.horizontalOffset += cameraOptions.horizontalOffsetAdd * ((!on)?-1f:1f);

				if (on)
				{
					storedCamPitchTop = cameraScript.pitchAdjustmentOptions.topMaxDistMultiplier;
					storedCamPitchBottom = cameraScript.pitchAdjustmentOptions.bottomMaxDistMultiplier;

					cameraScript.pitchAdjustmentOptions.topMaxDistMultiplier = 1f;
					cameraScript.pitchAdjustmentOptions.bottomMaxDistMultiplier = 1f;
				}
				else
				{
					cameraScript.pitchAdjustmentOptions.topMaxDistMultiplier = storedCamPitchTop;
					cameraScript.pitchAdjustmentOptions.bottomMaxDistMultiplier = storedCamPitchBottom;
				}
			}

			cameraAltered = on;
		}
	}

	private void UpdateArm(float deltaTime)
	{
		float sprintAmount = 0f;
		if (movementScript != null)
		{
			sprintAmount = movementScript.outputInfo.sprintAmount;
		}
		if (armOptions.flashlightIK != null)
		{
			IKSolverAim ikSolver = armOptions.flashlightIK.solver;
			Vector3 look = (ikSolver.target.position - transform.position).normalized;
			// faceAngle is a cosine, not an angle: 1 when the IK target is straight ahead and -1
			// when it is directly behind.
			float faceAngle = Vector3.Dot(look, transform.forward);

			// Full weight while the cosine is at least about -0.17, zero at -0.5 or below (120
			// degrees or more off forward), linear in between; full sprint then scales it by
			// sprintIKMultiplier, 0.4 by default.
			float ikWeightGoal = Mathf.Clamp01((faceAngle + 0.5f) * 3f)*Mathf.Lerp(1f, armOptions.sprintIKMultiplier, sprintAmount);
			if (!activated) ikWeightGoal = 0f;

			ikWeight = Mathf.SmoothDamp(ikWeight, ikWeightGoal, ref ikWeightVelocity, armOptions.ikSmoothTime, Mathf.Infinity, deltaTime);
			ikSolver.IKPositionWeight = ikWeight;
		}
		if (armOptions.animator != null && armOptions.animator.isInitialized && armOptions.animator.layerCount > armOptions.armLayer)
		{
			float animatorGoal = ((!activated)?0f:1f)*Mathf.Lerp(1f, armOptions.sprintAnimatorMultiplier, sprintAmount);

			animatorWeight = Mathf.SmoothDamp(animatorWeight, animatorGoal, ref animatorWeightVelocity, armOptions.animatorSmoothTime, Mathf.Infinity, deltaTime);
			armOptions.animator.SetLayerWeight(armOptions.armLayer, animatorWeight);
		}
	}

	public bool ShiningOnObject(Vector3 target)
	{
		if (!activated || !enabled || !gameObject.activeInHierarchy) return false;

		Vector3 lightToTarget = target - lightSource.transform.position;
		float distanceToTarget = lightToTarget.magnitude;
		if (distanceToTarget > lightSource.range) return false;

		float closeDist = 6f;
		// Within 6 units the cosine threshold shrinks with distance, which widens the accepted
		// cone near the lens: at 3 units the threshold is half of flashlightBeamCos.
		if (distanceToTarget < closeDist)
		{
			if (Vector3.Dot(lightToTarget.normalized, lightSource.transform.forward) < flashlightBeamCos*(distanceToTarget/closeDist)) return false;
		}
		else if (Vector3.Dot(lightToTarget.normalized, lightSource.transform.forward) < flashlightBeamCos) return false;

		Debug.DrawLine(target, target-(lightToTarget), Color.blue, 1f);
		// The ray runs from the target back to the light over the full distance, so any collider
		// on lightSeeBlockLayers along that segment means the target is not lit.
		return !Physics.Raycast(target, -lightToTarget, lightToTarget.magnitude, shineOnCheckSettings.lightSeeBlockLayers);
	}

        public void BreakFlashlight()
        {
            playerHasControl = false;
            // Passing Activated as useSound plays the off sound only if the light was lit;
            // playerHasControl stays false until RepairFlashlight, which blocks the button toggle.
            TurnOn(false, Activated);
        }

        public void RepairFlashlight()
        {
            playerHasControl = true;
        }

        ////////////////////////////// FAKE GI

        List<GIProbe> GIProbes = new List<GIProbe>();

        private void FakeGI()
	{
		ClampGISettings();

		// NumberOfProbes clamps the settings first, so edits to spreadIterations or
		// circleIterations resize the probe list on the next frame.
		if (NumberOfProbes() != GIProbes.Count) ManageGIProbes();

		bool fakeGIOn = fakeGISettings.useFakeGI && Activated;
		foreach (GIProbe probe in GIProbes)
		{
			probe.light.gameObject.SetActive(fakeGIOn);
		}

		if (!fakeGIOn) return;

		RaycastHit hit;

		Vector3 lightPosition = lightSource.transform.position;
		Vector3 lightForwards = lightSource.transform.forward;
		float maxRange = lightSource.range;

		float validAngle = fakeGISettings.checkAngle*0.5f;
		Vector3 centerAxis = lightSource.transform.right;

		Vector3 direction = lightForwards;

		float intensity = lightSource.intensity*fakeGISettings.intensityMultiplier;

		//Do raycasts
		int index = 0;
		for (int spread = 0; spread < fakeGISettings.spreadIterations; spread++)
		{
			for (int circle = 0; circle < fakeGISettings.circleIterations; circle++)
			{
				if (index >= GIProbes.Count) break;//Shouldn't happen

				float angle = 0f;
				direction = lightForwards;
				// Ring spread is tilted by ((spread+1)/spreadIterations) squared times validAngle
				// about the light's right axis, then turned in circle steps around forward. With
				// 3, 8 and checkAngle 30, ring 1 tilts 6.7 degrees, ring 2 tilts 15, in 45-degree
				// steps.
				if (spread != 0)
				{
					angle = (spread + 1f)/fakeGISettings.spreadIterations;
					angle *= angle;
					direction = Quaternion.AngleAxis(validAngle*angle, centerAxis)*direction;
					direction = Quaternion.AngleAxis(circle*(360f/fakeGISettings.circleIterations), lightForwards)*direction;
				}

				// A miss leaves the distance one unit past range, which makes distIntensity zero
				// below.
				float distance = maxRange+1f;
				if (Physics.Raycast(lightPosition, direction, out hit, maxRange, fakeGISettings.hitMask))
				{
					distance = hit.distance;
				}

				// When time is nearly stopped the smoothed distance is left as it is, so the
				// probes hold still while paused.
				if (Time.timeScale > 0.01f)
				{
					GIProbes[index].smoothDistance = Mathf.SmoothDamp(GIProbes[index].smoothDistance, distance+fakeGISettings.probeExtraDistance, ref GIProbes[index].smoothVelocity, 0.01f, Mathf.Infinity, Time.deltaTime);
				}
				GIProbes[index].light.transform.position = lightPosition+(direction.normalized*GIProbes[index].smoothDistance);
				GIProbes[index].light.range = lightSource.range*0.5f;
				GIProbes[index].light.color = lightSource.color;

				float distIntensity = Mathf.Clamp01(1f-(distance/maxRange));
				// Brightness grows with tilt: 0.75 for the centre ray, about 0.97 at 0.44 and 1.25
				// at 1.
				float angleIntensity = 1f + ((angle-0.5f)*0.5f);

				// Dividing by the probe count spreads the flashlight's intensity over all probes,
				// so adding probes does not raise the total.
				float finalIntensity = intensity/GIProbes.Count*distIntensity*angleIntensity;
				GIProbes[index].light.cookie = (fakeGISettings.useBounceIntensity)?probeCookie:null;
				GIProbes[index].light.intensity = (fakeGISettings.useBounceIntensity)?1f:finalIntensity;
				GIProbes[index].light.bounceIntensity = (fakeGISettings.useBounceIntensity)?finalIntensity:0f;

				index++;

				//Shortcut when only one ray is in use
				if (spread == 0) break;
			}
		}

	}

	/// <summary>
	/// Builds a cubemap with 8x8 faces whose pixels are all white with zero alpha; it is used as
	/// the probe cookie in bounce mode.
	/// </summary>
	private void InitializeProbeCookie()
	{
		probeCookie = new Cubemap(8, TextureFormat.ARGB32, false);
		probeCookie.name = "GeneratedCubeCookie";
		probeCookie.wrapMode = TextureWrapMode.Clamp;

		Color[] colorArray = new Color[8 * 8];
		for (int i = 0; i < 64; i++) { colorArray[i] = new Color(1f,1f,1f,0f); }

		probeCookie.SetPixels(colorArray, CubemapFace.NegativeX,0);
		probeCookie.SetPixels(colorArray, CubemapFace.NegativeY,0);
		probeCookie.SetPixels(colorArray, CubemapFace.NegativeZ,0);
		probeCookie.SetPixels(colorArray, CubemapFace.PositiveX,0);
		probeCookie.SetPixels(colorArray, CubemapFace.PositiveY,0);
		probeCookie.SetPixels(colorArray, CubemapFace.PositiveZ,0);
		probeCookie.Apply();
    }

    /// <summary>
    /// Either adds new root GameObjects with shadowless point lights or destroys the surplus from
    /// the end: going from 17 to 9 destroys indices 9 to 16, then removes those 8 entries.
    /// </summary>
    private void ManageGIProbes()
	{
		if (NumberOfProbes() >= GIProbes.Count)
		{
			int numberToAdd = NumberOfProbes() - GIProbes.Count;
			for (int i = 0; i < numberToAdd; i++)
			{
				GameObject probeGameObject = new GameObject();
				Light probeLight = probeGameObject.AddComponent<Light>();
				probeGameObject.name = "_FakeGIProbe";

				probeLight.type = LightType.Point;
				probeLight.shadows = LightShadows.None;

				GIProbe newProbe = new GIProbe();
				newProbe.light = probeLight;

				GIProbes.Add(newProbe);
			}
		}
		else
		{
			int amountToCollect = GIProbes.Count-NumberOfProbes();
			for (int i = 0; i < amountToCollect; i++)
			{
				Destroy(GIProbes[NumberOfProbes() + i].light.gameObject);
			}
			GIProbes.RemoveRange(NumberOfProbes(), amountToCollect);
		}
	}

	private int NumberOfProbes()
	{
		ClampGISettings();
		// One centre ray plus circleIterations rays for each ring after the first; after clamping
		// the count runs from 1 to 99*100+1 = 9901.
		return (fakeGISettings.spreadIterations-1)*fakeGISettings.circleIterations+1;
	}
	private void ClampGISettings()
	{
		fakeGISettings.checkAngle = Mathf.Clamp(fakeGISettings.checkAngle, 1f, 360f);
		fakeGISettings.spreadIterations = Mathf.Clamp(fakeGISettings.spreadIterations, 1, 100);
		fakeGISettings.circleIterations = Mathf.Clamp(fakeGISettings.circleIterations, 1, 100);
	}
}
