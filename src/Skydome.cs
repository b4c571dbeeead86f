/*
 * Drives a time-of-day sky from one skyProgress value between 0 and 1, in the editor as well as in
 * play mode. Every LateUpdate evaluates gradients and curves at that value to tint and spin the
 * dome layers, place celestial bodies along keyframed directions, set light colours, intensities
 * and shadows, and set fog and trilight ambience. A separate sky camera copies the main camera's
 * rotation and field of view and renders the Sky layer into a render texture given to
 * skyRTMaterial, which is rebuilt when the resolution or aspect changes. The component whose Awake
 * ran last is kept statically, so SetSkyProgress and FadeSkyProgress can drive it from anywhere.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Skydome : MonoBehaviour {
	/// <summary>
	/// With several Skydome components, only the one whose Awake ran last is driven by the static
	/// methods. The one fade coroutine is also shared.
	/// </summary>
	static Skydome instance;
	static Coroutine fadeRoutine;
	static float fadeVelocity = 0;
	[Range(0f, 1f)]public float skyProgress = 0;
	public FogVolume ambientFog;
	public Gradient fogCycle = new Gradient();
	public List<Dome> domeObjects = null;
	public List<CelestialBody> celestialBodies = null;
	public List<SkydomeLight> lights = null;
	public Material skyRTMaterial;
	public float spinMultiplier = 1f;

	// Unity's renderTexture.DiscardContents() is quite buggy at the time of implementation.
	// With AA enabled, it generates the sky texture every frame returning strange results.
	// This is bypassed by manually setting the screen resolution.

	// skyboxCam is set up to have its render texture written to the sky prefab's skyTexMaterial each frame
	// if the geometry changes in any way.
	Camera _skyboxCam;
	/// <summary>
	/// The first read finds or creates the camera, and later reads return the cached one.
	/// </summary>
	Camera skyboxCam {
		get {
			if(_skyboxCam == null) {
				_skyboxCam = SetupCamera();
			}
			return _skyboxCam;
		}
	}
	RenderTexture skyRenderTex;
	Resolution lastTexResolution;
	float lastTexAspect;

	[Header("Ambience")]
	[Range(0, 2)] public float ambientIntensity = 0.1f;
	public Gradient skyAmbience = new Gradient();
	public Gradient equatorAmbience = new Gradient();
	public Gradient groundAmbience = new Gradient();

	void Awake() {
		instance = this;
		// This replaces any material assigned in the inspector.
		skyRTMaterial = Resources.Load<Material>("SkyRenderTexture/SkyRTMaterial");
	}

	void OnEnable() {

	if(skyboxCam == null) SetupCamera();

	if(domeObjects == null) domeObjects = new List<Dome>();
	if(celestialBodies == null) celestialBodies = new List<CelestialBody>();
	if(lights == null) lights = new List<SkydomeLight>();

	// This runs only when the list is empty. It adds one Dome for each of the first five child
	// transforms, in child order.
	if(domeObjects.Count == 0) {
		for(int i = 0; i < 5; i++) {
			Transform child = transform.GetChild(i);
			if(i < domeObjects.Count && domeObjects[i] != null) {
				domeObjects[i].GameObject = child.gameObject;
				domeObjects[i].Renderer = child.GetComponent<Renderer>();
			} else {
				domeObjects.Add(
					new Dome {
						Renderer = child.GetComponent<Renderer>(),
						GameObject = child.gameObject
					}
				);
			}
		}
	}

	for(int i = 0; i < lights.Count; i++) {

		if(lights[i].lightSource != null) {
			if(lights[i].lightSource.shadows != LightShadows.None) {
				lights[i].lightSource.shadowResolution = (UnityEngine.Rendering.LightShadowResolution)(-1);
			}
		}
	}

	// The camera's existing target texture is reused if present. Otherwise GenerateSkyPlaneTexture
	// creates one, which is then assigned back.
	skyRenderTex = skyboxCam.targetTexture;
	GenerateSkyPlaneTexture();
	skyboxCam.targetTexture = skyRenderTex;
	}

	Camera SetupCamera() {
		// An active object named SkyCam anywhere in the scene is reused, even if it is not a
		// child. A new one is parented here on the Sky layer.
		GameObject camObject = GameObject.Find("SkyCam");
		if(camObject == null) {
			camObject = new GameObject("SkyCam"); 
			camObject.transform.parent = transform;
			camObject.transform.localPosition = Vector3.zero;
			camObject.layer = LayerMask.NameToLayer("Sky");
		}
		
		Camera cam = camObject.GetComponent<Camera>();
		if(cam == null) {
			cam = camObject.AddComponent<Camera>();
			cam.clearFlags = CameraClearFlags.SolidColor;
			cam.farClipPlane = 25f;
			cam.nearClipPlane = 0.05f;
			// The camera renders only the Sky layer, within 25 units, so celestial bodies at the
			// default distance of 10 are visible to it.
			cam.cullingMask = 1 << LayerMask.NameToLayer("Sky");
			cam.depth = -1;
			cam.renderingPath = RenderingPath.DeferredShading;
			cam.hdr = true;
		}

		return cam;
	}

	void GenerateSkyPlaneTexture() {
		// Nothing is rebuilt, and lastTexResolution keeps its old value, so LateUpdate's size
		// check triggers a rebuild once a main camera exists.
		if(Camera.main == null) {
			return;
		}
		if(skyRenderTex == null) {
			skyRenderTex = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 0);
		}
		// A created texture is released before its size and format change, and is then recreated
		// below.
		if(skyRenderTex.IsCreated()) {
			skyRenderTex.DiscardContents();
			skyRenderTex.Release();
		}
		skyRenderTex.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
		skyRenderTex.format = RenderTextureFormat.ARGBHalf;
		skyRenderTex.height = Screen.currentResolution.height;
		// The width follows the main camera's aspect. A height of 1080 at aspect 1.7778 gives
		// 1920.
		skyRenderTex.width = (int)(skyRenderTex.height * Camera.main.aspect);
		skyRenderTex.depth = 0;
		skyRenderTex.filterMode = FilterMode.Bilinear;
		skyRenderTex.anisoLevel = 0;
		skyRenderTex.antiAliasing = 1;
		skyRenderTex.autoGenerateMips = false;
		skyRenderTex.useMipMap = false;
		skyRenderTex.wrapMode = TextureWrapMode.Clamp;
		skyRenderTex.depth = 16;
		skyRenderTex.Create();
		
		skyboxCam.aspect = Camera.main.aspect;
		skyRTMaterial.SetTexture("_MainTex", skyRenderTex);
			// These recorded values are what LateUpdate compares against to decide whether to
			// rebuild.
			lastTexAspect = Camera.main.aspect;
			lastTexResolution = Screen.currentResolution;
	}

	void LateUpdate() {
		if(Camera.main != null) {
			// Only the rotation and field of view are copied, so the sky camera keeps its own
			// position and sees the sky from the dome centre.
			skyboxCam.transform.rotation = Camera.main.transform.rotation;
			skyboxCam.fieldOfView = Camera.main.fieldOfView;

			// Check if the screen resolution has changed
			if(Screen.currentResolution.width != lastTexResolution.width || 
			   Screen.currentResolution.height != lastTexResolution.height ||
			   System.Math.Abs(lastTexAspect - Camera.main.aspect) > 0.01f
			  ) 
			{
				// A change from aspect 1.778 to 1.6 exceeds the 0.01 tolerance and rebuilds the
				// texture. Small float drift does not.
				GenerateSkyPlaneTexture();
				skyboxCam.targetTexture = skyRenderTex;
			}
		}

		if(ambientFog != null) {
			Color fogColor = fogCycle.Evaluate(skyProgress);
			ambientFog.FogColor = fogColor;
			// Fog alpha sets the visibility range: alpha 0 gives 1000 and alpha 1 gives 50.
			ambientFog.Visibility = 1000f - (fogColor.a * 950f);
		}

		for(int i = 0; i < domeObjects.Count; i++) {
			// Each dome turns about y by RotationSpeed times spinMultiplier degrees per second. A
			// speed of 2 with a multiplier of 1 gives 2 degrees per second.
			domeObjects[i].Rotation += (1f * domeObjects[i].RotationSpeed) * Time.deltaTime * spinMultiplier;
			domeObjects[i].Color = domeObjects[i].ColorCycle.Evaluate(skyProgress);
		}

		// Horizon progress
		// resulting horizonProgress will always be 1 at the horizon and 0 at solar midnight midday.
		float horizonProgress = 1f - Math.Abs(skyProgress - 0.5f) * 2f;
		// A wee bit is just added here to make the transition to and from the horizon a little bit nicer.
		horizonProgress = 1f - ((1f - horizonProgress) * (1f - horizonProgress));
		// Traced values: skyProgress 0.5 gives 1, 0 or 1 gives 0, and 0.25 gives 0.5, then 0.75,
		// then 0.5625.
		horizonProgress *= horizonProgress;

		for(int i = 0; i < celestialBodies.Count; i++) {
			if(celestialBodies[i].gameObject != null) {
				// A body with no keyframes is given a single forward direction, so the index maths
				// below always has one entry.
				if(celestialBodies[i].positions.Count < 1) celestialBodies[i].positions.Add(Vector3.forward);
				
				// Note: This one works best if the vectors are normalized beforehand.
				for(int j = 0; j < celestialBodies[i].positions.Count;j++) celestialBodies[i].positions[j] = celestialBodies[i].positions[j].normalized;

				// Keyframes are spread evenly over skyProgress. With three positions at 0.75,
				// indexFloat is 1.5, so entries 1 and 2 are blended half and half. At 1.0 both
				// indices clamp to the last entry.
				float indexFloat = skyProgress * (celestialBodies[i].positions.Count-1f);
				int indexA = (int)indexFloat;
				int indexB = Mathf.Clamp(indexA + 1, 0, celestialBodies[i].positions.Count-1);
				indexFloat -= indexA;

				Vector3 myPos = Vector3.Slerp(celestialBodies[i].positions[indexA], celestialBodies[i].positions[indexB], indexFloat);

				// hug horizon
				// Near the horizon, each body is pulled toward a flattened direction, up to
				// hugHorizon.
				Vector3 lowerPos = new Vector3(myPos.x, myPos.y*0.6f, myPos.z);
				// With hugHorizon 1 at the horizon, the body uses the flattened direction. With
				// hugHorizon 0, the flattening is never applied.
				myPos = Vector3.Lerp(myPos, lowerPos.normalized, horizonProgress * celestialBodies[i].hugHorizon);

				myPos = myPos * celestialBodies[i].distanceFromCamera;
				// Positions are offset from the dome's own position, not from the camera's.
				celestialBodies[i].gameObject.transform.position = transform.position + myPos;
				if(celestialBodies[i].faceObject != null) {
					// The rotation makes the body look toward faceObject.
					celestialBodies[i].gameObject.transform.rotation = Quaternion.LookRotation(celestialBodies[i].faceObject.transform.position - celestialBodies[i].gameObject.transform.position);
				}
			}
		}

		float highestIntensity = -1;
		int highestIntensityTarget = 0;
		// All shadows are switched off first, and then only the brightest directional light gets
		// shadows back. On a tie the earlier light wins.
		for(int i = 0; i < lights.Count; i++) {
			if(lights[i].lightSource != null) {
				lights[i].lightSource.color = lights[i].lightColor.Evaluate(skyProgress);
				lights[i].lightSource.intensity = lights[i].lightIntensity.Evaluate(skyProgress);
				// A light is enabled only when its curve value is above 0.04.
				lights[i].lightSource.enabled = lights[i].lightIntensity.Evaluate(skyProgress) > 0.04f;

				lights[i].lightSource.shadows = LightShadows.None;
				if(lights[i].lightSource.type == LightType.Directional && lights[i].lightSource.intensity > highestIntensity) {
					highestIntensityTarget = i;
					highestIntensity = lights[i].lightSource.intensity;
				}
			}
		}
		// If no directional light exists, the target stays at index 0, so the first light gets
		// soft shadows and sets the ambient colour.
		if(highestIntensityTarget < lights.Count && lights[highestIntensityTarget].lightSource != null) {
			lights[highestIntensityTarget].lightSource.shadows = LightShadows.Soft;
			RenderSettings.ambientLight = lights[highestIntensityTarget].lightSource.color;
		}

		// The three ambience gradients apply only in trilight mode. In any mode, ambientLight
		// follows the shadow light's colour.
		if(RenderSettings.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight) {
			RenderSettings.ambientSkyColor = skyAmbience.Evaluate(skyProgress) * ambientIntensity;
			RenderSettings.ambientEquatorColor = equatorAmbience.Evaluate(skyProgress) * ambientIntensity;
			RenderSettings.ambientGroundColor = groundAmbience.Evaluate(skyProgress) * ambientIntensity;
		}
	}

	public static void SetSkyProgress(float setTo) {
		if(instance != null) {
			instance.skyProgress = setTo;
		}
	}

	/// <summary>
	/// Targets at or below the current progress are ignored. A new fade stops the running one, so
	/// the latest request wins.
	/// </summary>
	public static void FadeSkyProgress(float fadeTo, float inTime) {
		if(instance != null) {

			// Don't fade to night. Only day.
			if(fadeTo <= instance.skyProgress) {
				return;
			}

			if(fadeRoutine != null) instance.StopCoroutine(fadeRoutine);
			fadeRoutine = instance.StartCoroutine(instance.FadeProgressRoutine(fadeTo, inTime));
		}
	}

	IEnumerator FadeProgressRoutine(float fadeTo, float inTime) {
		float startTime = Time.time;
		float goalTime = Time.time + inTime;
		float originalValue = skyProgress;
		float eConst = 2.71828f;

		// With inTime 0 the loop never runs and the value jumps straight to fadeTo.
		while(Time.time < goalTime) {
			float progress = (Time.time - startTime)/inTime;
			// Attempt to resemble an inverse-ish exponential progression
			float smoothing = (progress - 0.5f) * 7f;
			float ePow = Mathf.Pow(eConst, smoothing);
			float eNegPow = Mathf.Pow(eConst, -smoothing);
			// This is tanh of the scaled progress. Over progress 0 to 1 it maps to about 0.001 to
			// 0.999 through 0.5, an S-curve.
			smoothing = (ePow - eNegPow)/(ePow+eNegPow);
			smoothing = 0.5f + (smoothing * 0.5f);

			// mush it together.
			smoothing = (smoothing + progress + progress) * 0.33333f;
			skyProgress = Mathf.Lerp(originalValue, fadeTo, smoothing);
			yield return new WaitForEndOfFrame();
		}
		skyProgress = fadeTo;
		fadeVelocity = 0;
		yield break;
	}
}

/// <summary>
/// Dome is the settings for one dome layer. Color reads and writes the shared material, so every
/// renderer using that material changes. Rotation sets a fixed 270 degree x tilt with value as yaw,
/// and reads back only the y angle modulo 360.
/// </summary>
[System.Serializable]
   public class Dome {
	public GameObject GameObject;
	public Renderer Renderer;
	public string colorName = "_TintColor";
	public Gradient ColorCycle = new Gradient();
	public float RotationSpeed = 0;
	public string Name { get { return GameObject.name; } }
	public Color Color {
		get {
			return Renderer.sharedMaterial.GetColor(colorName);
		} set {
			Renderer.sharedMaterial.SetColor(colorName, value);
		}
	}

	public float Rotation {
		get {
			return (GameObject.transform.rotation.eulerAngles.y % 360);
		}
		set {
			GameObject.transform.rotation = Quaternion.Euler(new Vector3(270, value, 0));
		}
	}
}

/// <summary>
/// CelestialBody is the settings for one sky object. positions are direction keyframes spread
/// evenly over skyProgress 0 to 1. Skydome normalizes them in place each frame and scales the
/// blended result by distanceFromCamera.
/// </summary>
[Serializable]
public class CelestialBody {
	public GameObject gameObject;
	public GameObject faceObject;
	[Range(0f, 1f)]public float hugHorizon;
	public List<Vector3> positions = new List<Vector3>();
	public float distanceFromCamera = 10f;
}

/// <summary>
/// SkydomeLight pairs a light with a colour gradient and an intensity curve, both evaluated at
/// skyProgress each frame.
/// </summary>
[Serializable]
public class SkydomeLight {
	public Light lightSource;
	public Gradient lightColor;
	public AnimationCurve lightIntensity = new AnimationCurve();
}
