/*
 * Moves a camera around a chosen actor each frame. Update turns camera input into a smoothed
 * per-frame rotation in inputVelocity. LateUpdate hands a time step to MoveCamera, which calls
 * SetOrbitPoint to place the orbit point, turns last frame's direction by that rotation, clamps
 * pitch, scales distance and field of view by pitch, and pulls the distance in through
 * FindMaxSafeDistance. lastTargetDirection and lastTargetDistance, with many SmoothDamp velocity
 * fields, carry state into the next frame. SetActorIndex needs lookat from Awake, and
 * StartTransition needs the characterCollider that SetActorIndex assigns first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CameraControl : MonoBehaviour {
    /// <summary>
    /// Candidates to orbit; actorIndex selects one, and SetNextActor cycles through them in order.
    /// </summary>
    public List<Player> actors = new List<Player>();
    private LookAtTarget lookat;

    public int ActorIndex { get { return actorIndex; } }
    private int actorIndex;
    
    public GameObject objectToOrbit;
    public Collider characterCollider;
    public OffsetOptions offsetOptions;
    /// <summary>
    /// Layer mask shared by every sphere cast and ray cast in SetOrbitPoint and
    /// FindMaxSafeDistance.
    /// </summary>
    public LayerMask cameraBlockingLayers = new LayerMask();
    /// <summary>
    /// MoveCamera raises this to 0.03 whenever it is set lower.
    /// </summary>
    public float maxDistance = 1.2f;
    public float minDistance = 0.4f;
    public float rotationSpeed = 1f;
    [System.Serializable]
    public class OffsetOptions {
        public float horizontalSmoothTime;
        public float heightOffset = 0.5f;
        public Vector2 horizontalOffset = new Vector2(-0.5f, 0f);
        public float verticalSmoothTime = 0.2f;
        /// <summary>
        /// Largest gap the smoothed height may keep from the object's real height before it is
        /// snapped to that gap.
        /// </summary>
        public float maxVerticalDifference = 1f;
        public float directionSmoothTime = 0.01f;
        /// <summary>
        /// At 0.01 or below, offset changes apply at once instead of easing in.
        /// </summary>
        public float settingChangeSmoothTime = 0.3f;
    }
    public bool useUnscaledTime = false;
    public ObstacleDetectionOptions obstacleDetectionOptions;
    public PitchAdjustmentOptions pitchAdjustmentOptions;
    [Serializable]
    public class ObstacleDetectionOptions {
        public float cushionDistance = 0.2f;
        public float areaCheckRadius = 1f;
        public int spreadIterations = 4;
        public int circleIterations = 8;
    }
    [Serializable]
    public class PitchAdjustmentOptions {
        /// <summary>
        /// Scales how strongly pitch changes distance and field of view; 0 keeps both at their
        /// middle values.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        public float adjustFromPitch = 1f;
        /// <summary>
        /// The top values apply when the camera sits above the orbit point (looking down), the
        /// bottom values when it sits below.
        /// </summary>
        public float topMaxDistMultiplier = 3f;
        public float bottomMaxDistMultiplier = 1f;
        public float topFOV = 55f;
        public float middleFOV = 60f;
        public float bottomFOV = 70f;
    }

    /// <summary>
    /// Pitch limits in degrees from the horizontal; lookDownLimit caps how high above the orbit
    /// point the camera may go, lookUpLimit how far below.
    /// </summary>
    [Range(0f, 80f)]
    [SerializeField]
    public float lookUpLimit = 50f;
    [Range(0f, 80f)]
    [SerializeField]
    public float lookDownLimit = 65f;
    
    // How long to honor input after finishing, to anticipate if we should smooth along input direction instead of real camera's direction
    public float inputHonorDuration = 0.1f;

    /// <summary>
    /// Fraction of the camera's real movement relative to the orbit point that is kept each frame;
    /// at 1 the camera trails the moving orbit point like a dragged object, at 0 it keeps its
    /// previous direction and moves rigidly with it.
    /// </summary>
    [Range(0f,1f)]
    [SerializeField]
    // "Wants" to rotate around player
    public float cameraPhysicality = 1f;

    // ANCHOR Camera State
    public float targetDistanceSmoothTime = 0.1f;

    private Camera mainCamera;
    
    private Vector3 smoothObjectPosition = Vector3.zero;
    private Vector3 objectPositionVelocity = Vector3.zero;
    private float objectHeightOffset = 0f;
    private float heightOffsetVelocity = 0f;
    private Vector2 smoothOffsetSetting = Vector3.zero;
    private Vector2 offsetSettingVelocity = Vector3.zero;

    private Vector3 cameraRight = Vector3.zero;
    private Vector3 cameraRightVelocity = Vector3.zero;
    private Vector3 offsetDir = Vector3.zero;
    private Vector3 offsetDirVelocity = Vector3.zero;
    private float offsetDist;
    private float offsetDistVelocity;
    private Vector3 orbitPoint = Vector3.zero;
    private Vector3 lookAtPoint = Vector3.zero;
    /// <summary>
    /// Unit direction from orbit point to camera from the last frame; every frame starts from it.
    /// </summary>
    private Vector3 lastTargetDirection = Vector3.zero;
    private float lastTargetDistance;
    
    /// <summary>
    /// Blend of the free distance and the obstacle-safe distance, weighted by smoothCollisionFlag.
    /// </summary>
    private float targetMaxDistance;
    private float distanceGoalVelocity;

    private float smoothMaxDistance;
    private float smoothMaxDistVelocity;
    /// <summary>
    /// Eases between 0 and 1 depending on whether FindMaxSafeDistance found a hit: up in about 0.05
    /// s, down in about 0.3 s.
    /// </summary>
    private float smoothCollisionFlag;
    private float smoothCollisionFlagVelocity;
    private float maxSafeDistance;
    private float MaxSafeDistVelocity;
    
    private float smoothPitchTop;
    private float smoothPitchTopVelocity;
    private float smoothPitchBottom;
    private float smoothPitchBottomVelocity;
    
    // ANCHOR Input
    private Vector3 inputVelocity = Vector3.zero;
    public bool invertXMovement = false;
    public bool invertYMovement = false;
    public float inputSensitivity = 1f;
    /// <summary>
    /// Scaled per frame in Update by input size, so stopping settles faster than starting.
    /// </summary>
    private float rotationInputSmoothing = 0.1f;
    
    private float smoothX;
    private float smoothY;
    private float smoothXvelocity;
    private float smoothYvelocity;
    /// <summary>
    /// Seconds since the smoothed input last had magnitude of at least 0.01; drives panMod in
    /// MoveCamera.
    /// </summary>
    private float timeSinceRotationInput;

    /// <summary>
    /// True for transitionDuration seconds after StartTransition, while MoveCamera blends from the
    /// saved pose.
    /// </summary>
    public bool IsTransitioning { get { return Time.time < transitionStartTime + transitionDuration; } }
    private float debugX;
    private float debugY;
    private float debugZ;
    /// <summary>
    /// Camera pose captured at the start of a transition, blended away from during it.
    /// </summary>
    private Vector3 savedPosition;
    private Vector3 savedForward;
    public float transitionStartTime;
    public float transitionDuration = 1f;

    /// <summary>
    /// Wraps around: with 3 actors, index 2 goes to 0.
    /// </summary>
    public void SetNextActor(float transitionTime = 1f) {
        if(actors == null) { return; }
        if(actors.Count == 0) { return; }
        int next = (actorIndex + 1) % actors.Count;
        SetActorIndex(next, transitionTime);
    }

    public void SetActorIndex(int index) {
        SetActorIndex(index, 1);
    }
    /// <summary>
    /// An index outside 0..Count-1 throws from the list indexer. StartTransition runs after the new
    /// collider is assigned, because it reads characterCollider.
    /// </summary>
    public void SetActorIndex(int index, float transitionTime) {
        if(actors == null) { return; }        
        if(actors.Count == 0) { return; }        
        Character actor = actors[index];
        objectToOrbit = actors[index].CameraHook;
        characterCollider = actors[index].GetComponentInChildren<Collider>();
        lookat.character = actors[index];
        lookat.flashlightTarget = actors[index].transform.FindChild("FlashlightTarget");
        StartTransition(transitionTime);        
        actorIndex = index;        
    }
    /// <summary>
    /// If no actor is active in the hierarchy, nothing changes.
    /// </summary>
    public void UseFirstActiveActor() {
        for(int i = 0; i < actors.Count; i++) {
            if(actors[i].gameObject.activeInHierarchy) {
                SetActorIndex(i);
                break;
            }
        }
    }

    [Serializable]
    public class CameraActors {
        public string Name;
        public Collider col;
        public GameObject follow;
    }
    
    /// <summary>
    /// Passing 10 as the time step makes every SmoothDamp in SetOrbitPoint land almost on its
    /// target, so the orbit point jumps to the new actor; the direction is reset to behind that
    /// actor, because lastTargetDirection points from orbit point to camera.
    /// </summary>
    public void StartTransition(float transitionTime = 1f) {
        savedForward = transform.forward;
        savedPosition = transform.position;
        transitionStartTime = Time.time;
        transitionDuration = transitionTime;
        SetOrbitPoint(10f);
        lastTargetDirection = -characterCollider.transform.forward;
    }
    
    void Awake() {
        // lookat must exist on this object, since SetActorIndex below writes through it.
        mainCamera = GetComponent<Camera>();
        lookat = this.GetComponent<LookAtTarget>();
        if(mainCamera == null) {
            mainCamera = Camera.main;
        }
        savedPosition = transform.position;
        savedForward = transform.forward;
        
        // figure out default orbit direction before first frame drawn
        if(characterCollider != null) {
            lastTargetDirection = -characterCollider.transform.forward;
        } else {
            lastTargetDirection = Vector3.forward;
        }
        if(actors.Count == 0) {
            Debug.LogError("No player assigned to camera. Someone should assign a player. Using temporary fix.");
            Player p = FindObjectOfType<Player>();
            if(p != null) {
                actors.Add(p);
            }
        }
        if(actors.Count > 0) {
            SetActorIndex(0);
        }
    }
    
    /// <summary>
    /// Each enable starts a one-second blend from the current pose and clears leftover rotation.
    /// </summary>
    void OnEnable() {
        StartTransition(1f);
        inputVelocity = Vector3.zero;
    }
    
    void Update() {                
        float deltaTime = Time.deltaTime; 
        float x = 0f;
        float y = 0f;
        Vector2 cameraInput = PlayerInput.ProcessCameraInput();
        // IgnoreInput scales input to zero, but the smoothed values below still ease down rather
        // than stopping at once.
        x = cameraInput.x * (IgnoreInput ? 0 : inputSensitivity);
        y = PlayerInput.ProcessCameraInput().y * (IgnoreInput ? 0 : inputSensitivity);
        x *= invertXMovement ? -1 : 1;
        y *= invertYMovement ? -1 : 1;
        // Gamepad axes are rates, so the value is turned into a per-frame amount. 100 makes a
        // 0.01 s frame count as 1. Mouse deltas are already per frame.
        if(PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD) {
            x *= Time.smoothDeltaTime * 100;
            y *= Time.smoothDeltaTime * 100;
        }

        if(float.IsNaN(x)) { x = 0; }
        if(float.IsNaN(y)) { y = 0; }
        // Sets the smooth time by input size: no input gives 0.2 and a smooth time of 0.02 s,
        // while input with a sum of 0.8 or more gives the full 0.1 s.
        float inputAmount = Mathf.Clamp01(Mathf.Abs(x) + Mathf.Abs(y) + 0.2f);
        smoothX = Mathf.SmoothDamp(smoothX, x, ref smoothXvelocity, rotationInputSmoothing * inputAmount, float.MaxValue, deltaTime);
        smoothY = Mathf.SmoothDamp(smoothY, y, ref smoothYvelocity, rotationInputSmoothing * inputAmount, float.MaxValue, deltaTime);
        // A near-zero step (paused scaled time) yields no rotation for this frame.
        if(deltaTime > 0.0001f) {
            inputVelocity = new Vector3(smoothX, smoothY, 0);
        } else {
            inputVelocity = Vector3.zero;
        }
        if(inputVelocity.sqrMagnitude >= 0.0001f) {
            timeSinceRotationInput = 0;
        } else {
            timeSinceRotationInput += deltaTime;
        }
    }

    void LateUpdate() {        
        // Unscaled time lets the camera keep following while Time.timeScale is 0.
        if(useUnscaledTime) {
            MoveCamera(Time.unscaledDeltaTime);    
        } else {
            MoveCamera(Time.deltaTime);
        }
    }
    
    void MoveCamera(float deltaTime) {
        if(maxDistance < 0.03f) {
            maxDistance = 0.03f;
        }
        
        // Zero-length steps return early, leaving all smoothed state as it was.
        if(deltaTime < 0.0001f) {
            return;
        }        
        


        SetOrbitPoint(deltaTime);
        // Honor input for 0.1 seconds longer than needed to see if character wants to keep it
        float panMod = 1f - Mathf.Clamp01(inputHonorDuration + 1f - timeSinceRotationInput);
        
        
        float cameraMod = cameraPhysicality * panMod;
        
        // Direction from the freshly placed orbit point to where the camera currently is.
        Vector3 targetRelativeDir = (transform.position - orbitPoint).normalized;
        // Takes only the yaw change from that movement: the signed angle between the flattened old
        // and new directions turns the old direction about world up, so the previous pitch is
        // kept.
        if(verticalFollowRotationLock) {
            // Angle from here
            Vector3 lt = Vector3.ProjectOnPlane(lastTargetDirection, Vector3.up);
            Vector3 lastFlat = lt.normalized;
            Vector3 tdFlat = Vector3.ProjectOnPlane(targetRelativeDir, Vector3.up).normalized;
            float angle = Vector3.Angle(lastFlat, tdFlat);
            Vector3 take = (tdFlat - lastFlat).normalized;
            angle *= (Vector3.Dot(Vector3.up, Vector3.Cross(lastFlat, take).normalized) >= 0) ? 1 : -1;
            targetRelativeDir = Quaternion.AngleAxis(angle, Vector3.up) * lastTargetDirection;
        }
        targetRelativeDir = Vector3.Lerp(lastTargetDirection, targetRelativeDir, cameraMod);
        Vector3 tempDirResult = targetRelativeDir;
        // Input x turns the direction by that many degrees per frame about world up, and input y
        // turns it about the camera's horizontal right axis.
        tempDirResult = Quaternion.AngleAxis(inputVelocity.x * rotationSpeed * 1, Vector3.up) * tempDirResult;
        Vector3 right = Vector3.Cross(-targetRelativeDir, Vector3.up).normalized;
        tempDirResult = Quaternion.AngleAxis(inputVelocity.y * rotationSpeed * 1, right) * tempDirResult;
        tempDirResult = tempDirResult.normalized;
        // Above the orbit point the camera looks down, so lookDownLimit applies; below it,
        // lookUpLimit.
        bool pointingUp = Vector3.Dot(tempDirResult, Vector3.up) >= 0;
        Vector3 lookDirLimit = pointingUp ? Vector3.up : Vector3.down;
        float lookmax = pointingUp ? lookDownLimit : lookUpLimit;
        Vector3 dirOrthogonalToLimit = Vector3.Cross(tempDirResult, lookDirLimit).normalized;
        Vector3 tempDirResultFlat = Vector3.ProjectOnPlane(tempDirResult, Vector3.up).normalized;
        float angleFromFlat = Vector3.Angle(tempDirResult, tempDirResultFlat);
        
        // Only move tempDirResult in the opposite direction to the limit line,
        // if it is moving past that direction - i.e. do not yank back down
        // suppose you were looking at 20 degrees down, and looked horizontal but then up a bit
        // normally it would pull horizontal back down to 20, this prevents it from doing that
        if(Vector3.Dot(tempDirResult, lookDirLimit) > Vector3.Dot(targetRelativeDir, lookDirLimit)) {
            float angleToLimit = Vector3.Angle(tempDirResult, Vector3.ProjectOnPlane(targetRelativeDir, dirOrthogonalToLimit));
            // Pull-back strength grows with the square of the pitch: at 25 degrees against a
            // 50-degree limit it is 0.225, near the limit close to 0.9.
            float angleDamping = Mathf.Clamp01(Mathf.Pow(angleFromFlat/lookmax, 2) * 0.9f);
            tempDirResult = Quaternion.AngleAxis(angleToLimit * angleDamping, -dirOrthogonalToLimit) * tempDirResult;
            angleFromFlat = Vector3.Angle(tempDirResult, tempDirResultFlat);
        }

        // Hard clamp: rebuilds the direction from its flat part, turned exactly lookmax degrees
        // toward the limit.
        if(angleFromFlat >= lookmax) {
            tempDirResult = Quaternion.AngleAxis(lookmax, dirOrthogonalToLimit.normalized) * tempDirResultFlat;
        }
        // Changes to maxDistance ease in over about 0.4 s; NaN falls back to maxDistance.
        smoothMaxDistance = Mathf.SmoothDamp(smoothMaxDistance, maxDistance, ref smoothMaxDistVelocity, 0.4f, float.MaxValue, deltaTime);
        if(float.IsNaN(smoothMaxDistance)) { smoothMaxDistance = maxDistance; }

        // ANCHOR Pitch
        smoothPitchTop = Mathf.SmoothDamp(smoothPitchTop, pitchAdjustmentOptions.topMaxDistMultiplier, ref smoothPitchTopVelocity, 0.4f, float.PositiveInfinity, deltaTime);
        smoothPitchBottom = Mathf.SmoothDamp(smoothPitchBottom, pitchAdjustmentOptions.bottomMaxDistMultiplier, ref smoothPitchBottomVelocity, 0.4f, float.PositiveInfinity, deltaTime);

        // Example: 25 degrees against a 50-degree limit with adjustFromPitch 1 gives 0.25; looking
        // down with smoothMaxDistance 1.2 and multiplier 3, the distance target becomes 1.8 and
        // the field of view Lerp(60, 55, 0.25) = 58.75.
        float pitchMod = (angleFromFlat/lookmax) * pitchAdjustmentOptions.adjustFromPitch;
        pitchMod *= pitchMod; // Curve the response
        float newDistUnadjusted = smoothMaxDistance * (pointingUp ? smoothPitchTop : smoothPitchBottom);
        float newFOV = pointingUp ? pitchAdjustmentOptions.topFOV : pitchAdjustmentOptions.bottomFOV;
        mainCamera.fieldOfView = Mathf.Lerp(pitchAdjustmentOptions.middleFOV, newFOV, pitchMod);
        
        float distDiff = Mathf.Lerp(smoothMaxDistance, newDistUnadjusted, pitchMod) - smoothMaxDistance;

        float adjustedMaxDistance = smoothMaxDistance;
        adjustedMaxDistance += distDiff;
        adjustedMaxDistance = Mathf.Clamp(adjustedMaxDistance, minDistance, float.MaxValue);
        if(float.IsNaN(adjustedMaxDistance)) { adjustedMaxDistance = maxDistance; }          
        // Updates maxSafeDistance and smoothCollisionFlag for this direction and distance.
        FindMaxSafeDistance(tempDirResult, adjustedMaxDistance, deltaTime);
        float lastMaxTargetDistance = targetMaxDistance;
        targetMaxDistance = Mathf.Lerp(adjustedMaxDistance, maxSafeDistance, smoothCollisionFlag);
        float result_increase = targetMaxDistance - lastMaxTargetDistance;
        // A shrinking target is taken off the starting distance at once, so only growth is
        // smoothed: going from 1.8 to 1.0, the damping starts from 1.0. Mathf.Sign of 0 is 1, so
        // an unchanged target counts as no shrink.
        float usedMaxTargetDistance = lastTargetDistance + (Mathf.Sign(result_increase) < 0 ? result_increase : 0);
        float newTargetDistance = Mathf.SmoothDamp(usedMaxTargetDistance, targetMaxDistance, ref distanceGoalVelocity, Mathf.Max(targetDistanceSmoothTime, 0.01f), float.MaxValue, deltaTime);

        float finalTargetDistance = newTargetDistance;
        // Any invalid result reuses last frame's direction and distance, so the camera holds still
        // for a frame instead of jumping.
        if(float.IsNaN(finalTargetDistance) || finalTargetDistance < 0.01f || tempDirResult.sqrMagnitude < 0.8f || float.IsNaN(tempDirResult.x) || float.IsNaN(tempDirResult.y) || float.IsNaN(tempDirResult.z)) {
            tempDirResult = lastTargetDirection;            
            finalTargetDistance = lastTargetDistance;
            Debug.LogError("Camera direction or distance invalid. Resetting.");
        }
        Vector3 newCameraPosition = orbitPoint + (tempDirResult * finalTargetDistance);
        // lookAtPoint equals orbitPoint, so the camera always faces the orbit point.
        Vector3 newForward = (lookAtPoint - newCameraPosition).normalized;
        
                      
        if(IsTransitioning) {
            // t runs linearly from 0 to 1; the 0.01 floor keeps a zero duration from dividing by
            // zero. The blend aims at this frame's pose, so it follows a moving target.
            float t = Mathf.Clamp01((Time.time - transitionStartTime) / Mathf.Max(transitionDuration, 0.01f));
            newCameraPosition = Vector3.Lerp(savedPosition, newCameraPosition, t);
            newForward = Vector3.Slerp(savedForward, newForward, t);            
        }
        
        transform.position = newCameraPosition;
        transform.forward = newForward;                  
        
        // Stored for the next frame, which starts from this result.
        lastTargetDirection = tempDirResult.normalized;
        lastTargetDistance = finalTargetDistance;
    }
    
    public bool verticalFollowRotationLock = true;
    /// <summary>
    /// Builds orbitPoint from the smoothed object position, a vertical offset and a horizontal
    /// camera-space offset, each shortened by a sphere cast from inside the character's collider.
    /// It reads transform.right, so the result depends on how the camera is turned at the time of
    /// the call.
    /// </summary>
    public void SetOrbitPoint(float deltaTime) {
        // ANCHOR Set up offset settings for object based on distance from "camera plane"
        // and set height offset
        Vector3 upDir = Vector3.up;
        cameraRight = transform.right;
        Vector3 cameraUp = Vector3.Cross(cameraRight, upDir).normalized;
        // Horizontal and vertical position ease with separate smooth times.
        smoothObjectPosition.x = Mathf.SmoothDamp(smoothObjectPosition.x, objectToOrbit.transform.position.x, ref objectPositionVelocity.x, offsetOptions.horizontalSmoothTime, float.MaxValue, deltaTime);
        smoothObjectPosition.z = Mathf.SmoothDamp(smoothObjectPosition.z, objectToOrbit.transform.position.z, ref objectPositionVelocity.z, offsetOptions.horizontalSmoothTime, float.MaxValue, deltaTime);
        smoothObjectPosition.y = Mathf.SmoothDamp(smoothObjectPosition.y, objectToOrbit.transform.position.y, ref objectPositionVelocity.y, offsetOptions.verticalSmoothTime, float.MaxValue, deltaTime);
        // Example: if the object drops 3 units with maxVerticalDifference 1, the smoothed height
        // is held 1 unit above it.
        if(Mathf.Abs(objectToOrbit.transform.position.y - smoothObjectPosition.y) >= offsetOptions.maxVerticalDifference) {
            smoothObjectPosition.y = objectToOrbit.transform.position.y + Mathf.Sign(smoothObjectPosition.y - objectToOrbit.transform.position.y) * offsetOptions.maxVerticalDifference;
        }
        if(offsetOptions.settingChangeSmoothTime > 0.01f) {
            smoothOffsetSetting = Vector2.SmoothDamp(smoothOffsetSetting, offsetOptions.horizontalOffset, ref offsetSettingVelocity, offsetOptions.settingChangeSmoothTime, float.MaxValue, deltaTime);
        } else {
            smoothOffsetSetting = offsetOptions.horizontalOffset;
        }
        if(smoothOffsetSetting.sqrMagnitude < 0.0001f) { smoothOffsetSetting.y = -0.01f; } // for rotating around player. If any values of smoothOffsetSetting are exactly 0 it will dampen towards 0 weird   

        // ANCHOR Offset orbitting point
        RaycastHit hit = new RaycastHit();
        
        Vector3 raySourcePoint = characterCollider.bounds.center;
        // Casts start at the collider's center, at the hook's height clamped to 0.03 inside the
        // collider's vertical bounds, so they begin inside the body.
        raySourcePoint.y = Mathf.Clamp(objectToOrbit.transform.position.y, characterCollider.bounds.center.y - characterCollider.bounds.extents.y + 0.03f, characterCollider.bounds.center.y + characterCollider.bounds.extents.y - 0.03f);
        // Radius is the smaller horizontal half-extent less 0.02, never below 0.01.
        float raySphereCastRadius = Mathf.Clamp(Mathf.Min(characterCollider.bounds.extents.x, characterCollider.bounds.extents.z) - 0.02f, 0.01f, float.MaxValue);
        
        // actually not smoothed because it takes so long to get there this way, but at least when the mouse is moving it moves smoothly lol.
        bool mouseRotatingWholeBody = offsetSettingVelocity.sqrMagnitude > 0.01f; 
        // Height offset
        float wantedHeightOffset = offsetOptions.heightOffset;           
        
        // Casts up or down by the sign of heightOffset; a hit shortens the offset to the hit
        // distance with the same sign, so 0.5 against a ceiling 0.3 away gives 0.3.
        if(Physics.SphereCast(raySourcePoint, raySphereCastRadius, Vector3.up * Mathf.Sign(offsetOptions.heightOffset), out hit, Mathf.Abs(offsetOptions.heightOffset), cameraBlockingLayers.value)) {            
            wantedHeightOffset = hit.distance * Mathf.Sign(offsetOptions.heightOffset);
        }
        objectHeightOffset = Mathf.SmoothDamp(objectHeightOffset, wantedHeightOffset, ref heightOffsetVelocity, 0.5f, float.MaxValue, deltaTime);
        
        Vector3 wantedOrbitPoint = smoothObjectPosition + Vector3.up * objectHeightOffset;
        // ANCHOR Horizontal offset
        Vector3 offsetSettingCombinedUnit = cameraRight * smoothOffsetSetting.x + cameraUp * smoothOffsetSetting.y;                       
        float wantedDist = offsetSettingCombinedUnit.magnitude;
        Vector3 wantedDir = offsetSettingCombinedUnit.normalized;

        if(Physics.SphereCast(raySourcePoint, raySphereCastRadius, wantedDir, out hit, offsetSettingCombinedUnit.magnitude, cameraBlockingLayers.value)) {            
            // A hit shortens the sideways offset, kept between 0.01 and its full length.
            wantedDist = Mathf.Clamp(hit.distance, 0.01f, offsetSettingCombinedUnit.magnitude);
        }
        
        // Dist is temporarily increased when moving camera position around 
        if(!mouseRotatingWholeBody) {
            // Scaling by the squared ratio makes a blocked offset cube the ratio: full length 0.5
            // hit at 0.25 gives 0.5 × 0.5 × 0.5 × 0.5 = 0.0625; with no hit the ratio is 1 and
            // nothing changes.
            wantedDist *= Mathf.Pow(wantedDist/offsetSettingCombinedUnit.magnitude, 2f);
        }
        // Change smooth time depending on movement type (closing or opening on direction), quick to shrink and slow to grow for "realistic phsyics" camera free rotation
        float distanceSmoothTime = !mouseRotatingWholeBody ? (wantedDist < offsetDist ? 0.3f : 0.75f) : 0.2f;
        float directionSmoothTime = !mouseRotatingWholeBody ? 0.01f : 0.1f;
        offsetDist = Mathf.SmoothDamp(offsetDist, wantedDist, ref offsetDistVelocity, distanceSmoothTime, float.MaxValue, deltaTime);
        // Direction is taken as-is; only the distance along it is smoothed.
        offsetDir = wantedDir;
        
        offsetSettingCombinedUnit = offsetDir * offsetDist;
        wantedOrbitPoint += offsetSettingCombinedUnit;
        
        orbitPoint = wantedOrbitPoint;
        lookAtPoint = orbitPoint;
    }
    
    /// <summary>
    /// Finds how far the camera can sit along targetRelativeDir from the orbit point: one central
    /// ray, then rings of rays spreading into a cone around it. The nearest hit less the cushion
    /// becomes maxSafeDistance, clamped between minDistance and adjustedMaxDistance; with no hit
    /// that is adjustedMaxDistance.
    /// </summary>
    private void FindMaxSafeDistance(Vector3 targetRelativeDir, float adjustedMaxDistance, float deltaTime) {
        RaycastHit hit = new RaycastHit();
        bool foundHit = false;
        // Turn direction to a unit vector
        Vector3 targetRelativeDirNormalized = targetRelativeDir.normalized;
        float distanceWithCushion = adjustedMaxDistance + obstacleDetectionOptions.cushionDistance;
        Vector3 underCameraPoint = orbitPoint;
        // Horizontal axis at right angles to the camera direction; rays are tipped about it to
        // open the cone.
        Vector3 areaAngleVector = Vector3.Cross(targetRelativeDirNormalized, Vector3.up).normalized;
        Vector3 forwardDir = targetRelativeDirNormalized;
        
        float closestHitDist = distanceWithCushion;
        float lookWeight = 1f;
        
        // Half-angle of the cone and the length of its edge rays: with 1.4 cushioned length and
        // radius 1, about 35.5 degrees and about 1.72.
        float areaMaxAngle = Vector3.Angle(targetRelativeDirNormalized * distanceWithCushion, targetRelativeDirNormalized * distanceWithCushion + areaAngleVector * obstacleDetectionOptions.areaCheckRadius);
        float adjustedWithSpreadMaxDistance = (targetRelativeDirNormalized * distanceWithCushion + areaAngleVector * obstacleDetectionOptions.areaCheckRadius).magnitude;
        

        for(int i = 0; i < obstacleDetectionOptions.spreadIterations; i++) {
            for(int j = 0; j < obstacleDetectionOptions.circleIterations; j++) {                   
                float lerpFraction = 0;
                forwardDir = targetRelativeDirNormalized;
                // If first iteration, do nothing but check raycast directly
                if(i != 0) {
                    // With 4 spread iterations, rings 1, 2 and 3 open to about 0.14, 0.47 and 1.0
                    // of the full cone angle, so the outer ring reaches the edge.
                    float fraction = (float)(i + 1) / obstacleDetectionOptions.spreadIterations;
                    lerpFraction = (i + fraction)/obstacleDetectionOptions.spreadIterations;
                    lerpFraction *= lerpFraction;
                    // Rotate up and out sideways
                    forwardDir = Quaternion.AngleAxis(areaMaxAngle * lerpFraction, areaAngleVector) * forwardDir;
                    // Rotate around
                    forwardDir = Quaternion.AngleAxis(j * (360f/obstacleDetectionOptions.circleIterations), targetRelativeDirNormalized) * forwardDir;
                }
                float raydist = Mathf.Lerp(distanceWithCushion, adjustedWithSpreadMaxDistance, lerpFraction);
                
                if(Physics.Raycast(underCameraPoint, forwardDir, out hit, raydist, cameraBlockingLayers.value)) {
                    
                    float hitDist = hit.distance;
                    
                    // project vector from original point to hit.point onto cameratorelativedir
                    // or, mag = magnitude of that vector, and multiply by cameratorelativedir
                    Vector3 p = Vector3.Project(hit.point - underCameraPoint, targetRelativeDirNormalized);
                    float projDist = p.magnitude;
                    
                    
                    // Keeps only the nearest hit across all rays.
                    if(hitDist < closestHitDist) {
                        foundHit = true;
                        closestHitDist = hitDist;
                        
                        float heightgoal = 0;
                        if(i != 0) {
                            // Distance of the hit from the central line, by Pythagoras; 0 for the
                            // central ray.
                            heightgoal = Mathf.Sqrt(hitDist * hitDist - projDist * projDist);
                        }
                        // I know. This is what looks good
                        float distfromobjectradius = obstacleDetectionOptions.areaCheckRadius * (projDist/distanceWithCushion);
                        // Take difference between heightgoal and height from initial ray line and create reducedweight
                        float angleMod = heightgoal/distfromobjectradius;
                        
                        lookWeight = Mathf.Clamp01(angleMod);
                    }       
                }
                // The first pass fires only the single central ray.
                if(i == 0) {
                    break;
                }
                
            }
        }
        smoothCollisionFlag = Mathf.SmoothDamp(smoothCollisionFlag, foundHit ? 1f : 0f, ref smoothCollisionFlagVelocity, foundHit ? 0.05f : 0.3f, float.MaxValue, deltaTime);
        
        // Smooth time for the safe distance: a central hit gives lookWeight 0, so the distance
        // follows the hit almost at once; hits near the cone's edge ease in more slowly.
        float mod = 0.5f * lookWeight * (closestHitDist/adjustedMaxDistance);
        float dist = closestHitDist-obstacleDetectionOptions.cushionDistance;
        // While the collision flag is low, the safe distance is taken directly.
        if(smoothCollisionFlag < 0.1f) {            
            maxSafeDistance = dist;
        } else {
            maxSafeDistance = Mathf.SmoothDamp(maxSafeDistance, dist, ref MaxSafeDistVelocity, mod, float.MaxValue, deltaTime);
        }
        
        maxSafeDistance = Mathf.Clamp(maxSafeDistance, minDistance, adjustedMaxDistance);
    }
    
    /// <summary>
    /// lastTargetDirection is set to -direction because it points from orbit point to camera; the
    /// 10 step makes SetOrbitPoint settle at once.
    /// </summary>
    public void SetLookDirection(Vector3 direction) {
        // Turned first so SetOrbitPoint reads transform.right from the new orientation, and
        // positioned twice, the second time from the updated orbit point.
        transform.rotation = Quaternion.LookRotation(direction);
        transform.position = orbitPoint - (direction * maxDistance);
        lastTargetDirection = -direction;
        SetOrbitPoint(10f);
        transform.position = orbitPoint - (direction * maxDistance);
    }

    /// <summary>
    /// Blue sphere marks the smoothed object position, white sphere the orbit point; the previous
    /// gizmo color is restored after.
    /// </summary>
    void OnDrawGizmos() {
        Color temp = Gizmos.color;
        Gizmos.color = new Color(0.2f, 0.4f, 1f, 0.6f);
        Gizmos.DrawSphere(smoothObjectPosition, 0.3f);
        Gizmos.color = new Color(1f, 1f, 1f, 0.6f);
        Gizmos.DrawSphere(orbitPoint, 0.15f);
        Gizmos.color = temp;
    }
    
    public bool IgnoreInput = false;
}
