/*
 * Runs scripted scene events: each frame Update checks a list of trigger requirements (global
 * variables, actors in the trigger collider, a player interaction, the camera looking at this
 * object), and once they have held for secondsToTrigger it starts a coroutine that fires the
 * EventStep actions in order. Interaction requirements share static state across all instances:
 * during a frame every candidate records its alignment score, LateUpdate promotes the
 * highest-scoring one, and only that event may accept the interact button on a later frame. OnGUI
 * draws the interact prompt from flags that Update and CheckRequirement reset and set earlier in
 * the same frame. EventStep holds the settings for one action, and its two static methods convert
 * between the stored action order and the order used for display.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//make these classes serialized so it easier to read/write from file
[System.Serializable]
public class EventTriggerRequirement
{
    /// <summary>
    /// The requirement kinds are tested in CheckRequirement; ACTOR_INTERACT is also left out of the
    /// fulfilledExceptInteract pass in Update.
    /// </summary>
    public enum RequirementType { GLOBAL_VARIABLE, ACTOR_IN_TRIGGER_ZONE, ACTOR_INTERACT, CAMERA_LOOK_AT };
    public RequirementType requirementType = RequirementType.ACTOR_IN_TRIGGER_ZONE;
    public bool optional;
    public enum GVEvaluate { EQUALS, GREATER_THAN, LESS_THAN };
    public GVEvaluate evaluationMethod;
    /// <summary>
    /// ACTOR_IN_TRIGGER_ZONE needs every listed actor inside the zone, while ACTOR_INTERACT passes
    /// if any listed actor is in range and facing correctly; an empty list makes both fail.
    /// </summary>
    public List<GameObject> Actors = new List<GameObject>();
    public string variableName = "variable name";
    public int variableValue;
    public float lookAtDistance = 70;
    /// <summary>
    /// Minimum cosine between the camera forward and the direction to this object; 0.97 allows
    /// roughly 14 degrees off centre, within lookAtDistance metres.
    /// </summary>
    public float lookAtCos = 0.97f;
    /// <summary>
    /// Written by every RequirementsFulfilled call and read by Update to compute
    /// fulfilledExceptInteract; it is runtime state only, so it is not saved with the requirement.
    /// </summary>
    [System.NonSerialized]
    public bool fulfilledLastCheck;
}

/// <summary>
/// A component placed on a trigger volume; requirements, steps and timings are set in the
/// inspector, and other scripts may drive it through TriggerEvent, AbortEvent, InstantFakePlay and
/// IsDonePlaying.
/// </summary>
public class EventPlay : MonoBehaviour
{
    public List<EventTriggerRequirement> requirements;
    /// <summary>
    /// Number of optional requirements that must pass at the same check; with 0, the optional ones
    /// never block triggering.
    /// </summary>
    public int optionalsRequired;
    /// <summary>
    /// Requirements must stay fulfilled for this long without a break; with 0 the event fires on
    /// the first frame they pass.
    /// </summary>
    public float secondsToTrigger;
    /// <summary>
    /// Seconds after timeTriggered during which Update performs no checks, which matters only for
    /// repeatable events.
    /// </summary>
    public float triggerCooldown = 0.75f;
    public bool repeatable;
    /// <summary>
    /// Filled by OnTriggerEnter and drained by OnTriggerExit; a GameObject that enters through two
    /// colliders is added twice and stays until both exit.
    /// </summary>
    private List<GameObject> actorsInTriggerZone = new List<GameObject>();
    public List<EventStep> eventsToPlay;
    public bool triggered;
    private float timeTriggered;
    public bool isPlaying;
    /// <summary>
    /// Non-null only while EventCoroutine is running; Update skips requirement checks and
    /// StartEventCoroutine refuses to start another while it is set.
    /// </summary>
    Coroutine activeEventCoroutine;

    void Start()
    {
        // The collider is forced to be a trigger so that OnTriggerEnter and OnTriggerExit fire;
        // without a collider, ACTOR_IN_TRIGGER_ZONE requirements can never pass.
        gameObject.layer = LayersAndTags.EventLayer_Layer;
        if (this.gameObject.GetComponent<Collider>() != null)
        {
            this.gameObject.GetComponent<Collider>().isTrigger = true;
        }
        foreach (EventStep step in eventsToPlay)
        {
            // For steps marked this way, the target starts in the opposite state from the one the
            // step will set, so playing the step produces a visible change: an OBJECT_ENABLE
            // target starts inactive, and a SET_KINEMATIC body starts with the opposite kinematic
            // flag.
            if (step.xableOnAwake)
            {
                if (step.typeOfEvent == EventStep.EventActionType.OBJECT_ENABLE) step.objectToManipulate.SetActive(false);
                if (step.typeOfEvent == EventStep.EventActionType.OBJECT_DISABLE) step.objectToManipulate.SetActive(true);
                if (step.typeOfEvent == EventStep.EventActionType.SET_KINEMATIC) step.rigidbody.isKinematic = !step.setKinematic;
            }
        }
        // The textures and text style are static, so the first instance to start loads them and
        // later instances reuse them.
        if (buttonTexGamepad == null) buttonTexGamepad = Resources.Load<Texture2D>("Textures/Interaction_Button");
        if (buttonTexKeyboard == null) buttonTexKeyboard = Resources.Load<Texture2D>("Textures/Interaction_Button_E");
        if (interactTextStyle == null)
        {
            interactTextStyle = new GUIStyle();
            interactTextStyle.font = Resources.Load<Font>("Fonts/Ikaros");
            interactTextStyle.alignment = TextAnchor.MiddleLeft;
            interactTextStyle.wordWrap = false;
            interactTextStyle.normal.textColor = Color.white;
            interactTextStyle.fontSize = 20;
        }
        // Every instance's Start clears the shared interaction selection, so no event chosen
        // before this point can accept input.
        EventPlay.bestInteractEvent = null;
        EventPlay.runningBestEvent = null;
        EventPlay.runningBestScore = -1;
    }

    void Update()
    {
        // These two flags are cleared at the start of each frame and only CheckRequirement sets
        // them again; when no check runs, because the event is playing or cooling down, the prompt
        // fades out.
        displayInteractButton = false;
        closeEnoughToButtonInteract = false;

        if (!triggered || repeatable)
        {
            // The timeTriggered check measures the cooldown from the last TriggerEvent call;
            // timeTriggered starts at 0, so the first trigger also waits until Time.time exceeds
            // triggerCooldown.
            if ((activeEventCoroutine == null) && (Time.time - timeTriggered > triggerCooldown))
            {
                if (RequirementsFulfilled())
                {
                    // The counter is tested before it is incremented, so with secondsToTrigger
                    // 0.05 at 60 frames per second the event fires on the fourth fulfilled frame.
                    // It is not reset on triggering, so a repeatable event whose requirements stay
                    // true fires again as soon as its coroutine ends and the cooldown has passed.
                    if (reqsFulfilledFor >= secondsToTrigger)
                        TriggerEvent();
                    reqsFulfilledFor += Time.deltaTime;
                }
                else
                    reqsFulfilledFor = 0; //abort!
            }
        }

        // The result is used on the next frame by the ACTOR_INTERACT check and by OnGUI: it
        // becomes true only if the loop reaches the last index without meeting a failed
        // requirement that is not ACTOR_INTERACT. An empty list leaves it false.
        fulfilledExceptInteract = false;
        for (int i = 0; i < requirements.Count; i++)
        { //check if all are fulfilled except ACTOR_INTERACT
            if (!requirements[i].fulfilledLastCheck && requirements[i].requirementType != EventTriggerRequirement.RequirementType.ACTOR_INTERACT)
            {
                break;
            }
            else if (i == requirements.Count - 1)
            {
                fulfilledExceptInteract = true;
            }
        }
    }

    /// <summary>
    /// Together with runningBestEvent this is shared by every instance; ACTOR_INTERACT checks raise
    /// it during Update, and the first LateUpdate of the frame publishes the winner and resets
    /// both.
    /// </summary>
    private static float runningBestScore = -1; //highest score event
    //This makes sure only one of the events available gets triggered, will take highest alignment one
    void LateUpdate()
    {
        // bestInteractEvent is replaced only when some event qualified this frame, so the previous
        // winner stays selected through frames with no candidate. An event selected here can
        // accept input no earlier than the following frame.
        if (runningBestEvent != null)
            bestInteractEvent = runningBestEvent;
        runningBestEvent = null;
        runningBestScore = -1;
    }
    /// <summary>
    /// Static, like lastInteractTime, so after any interaction every interact event waits 0.75
    /// seconds before it can accept the button again.
    /// </summary>
    private static float interactCooldown = 0.75f;
    public InteractionDescription.DescriptionTypes interactionDescription;
    private float buttonOpacity;
    private static Texture2D buttonTexGamepad, buttonTexKeyboard;
    private static GUIStyle interactTextStyle;
    /// <summary>
    /// Draws the interact button and its label beside this object's screen position; opacity eases
    /// toward a target instead of snapping, so the prompt fades in and out.
    /// </summary>
    public void OnGUI()
    {
        float deltaTime = Time.deltaTime;
        if (displayInteractButton && fulfilledExceptInteract)
        {
            float alphaMax = 0.1f;
            // When interaction is possible, the target alpha pulses between 0.5 and 1.1 with a
            // two-second period; otherwise it is held at a faint 0.1 to show the event is nearby
            // but not usable yet.
            if ( closeEnoughToButtonInteract ) alphaMax = 0.8f - Mathf.Sin(Time.timeSinceLevelLoad * Mathf.PI) * 0.3f;
            buttonOpacity = Mathf.Lerp(buttonOpacity, alphaMax, deltaTime * 2f);
        }
        else
            buttonOpacity = Mathf.Clamp01(buttonOpacity - deltaTime);

        // Once opacity reaches 0 nothing is drawn, so the camera projection is skipped for hidden
        // prompts.
        if (buttonOpacity > 0)
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 fromPointToCam = Camera.main.transform.position - transform.position;
            // The scale is 0.6 at 6 metres or more from the camera and grows to 1.0 at 2 metres or
            // closer; at 4 metres it is 0.6 + 0.2 = 0.8.
            float scaleByDistance = 0.6f + Mathf.Clamp((6f - fromPointToCam.magnitude)*0.1f, 0f, 0.4f);

            // At a screen height of 1080 and scale 1, the button is 75.6 pixels, cast to 75 in the
            // Rect below.
            float buttonSize = Screen.height * 0.07f * scaleByDistance;
            // The screen point has its origin at the bottom, while GUI rectangles start at the
            // top, so y is flipped against Screen.height before centring the button.
            Rect buttonPos = new Rect((int)(screenPoint.x - buttonSize * 0.5f), (int)(Screen.height - screenPoint.y - buttonSize * 0.5f), (int)buttonSize, (int)buttonSize);

            Color guiCol = GUI.color;
            GUI.color = new Color(1, 1, 1, buttonOpacity * scaleByDistance);
            if (PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD)
            {
                GUI.DrawTexture(buttonPos, buttonTexGamepad, ScaleMode.ScaleToFit, true);
            }
            else
            {
                GUI.DrawTexture(buttonPos, buttonTexKeyboard, ScaleMode.ScaleToFit, true);
            }
            // The shared style takes the current faded colour and a font size of 40% of the
            // button, so every instance rewrites these values before drawing its own label.
            interactTextStyle.normal.textColor = GUI.color;
            interactTextStyle.fontSize = (int)(buttonSize * 0.4f);
            // The label starts at the button's right edge, with a 1000-pixel width so a single
            // line of text does not wrap.
            Rect labelPos = new Rect(buttonPos.x + buttonPos.width, buttonPos.y, 1000, buttonPos.height);
            GUI.Label(labelPos, InteractionDescription.GetDescription(interactionDescription), interactTextStyle);
            GUI.color = guiCol;
        }
    }

    /// <summary>
    /// Any collider entering is recorded, not just the listed actors; CheckRequirement filters for
    /// the actors it needs.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        actorsInTriggerZone.Add(col.gameObject);
    }
    public void OnTriggerExit(Collider col)
    {
        actorsInTriggerZone.Remove(col.gameObject);
    }

    /// <summary>
    /// Every requirement is evaluated even after a mandatory one fails, because each check records
    /// fulfilledLastCheck and ACTOR_INTERACT checks also update the prompt flags and the shared
    /// best score. Example: with two mandatory requirements passing, three optional ones of which
    /// two pass, and optionalsRequired 2, the result is true; with optionalsRequired 3 it is false.
    /// </summary>
    public bool RequirementsFulfilled()
    {
        // An event with no requirements never fires on its own and must be started through
        // TriggerEvent.
        bool checkFulfilled = requirements.Count > 0 ? true : false;
        int optionalReqsFullfilled = 0;
        for (int i = 0; i < requirements.Count; i++)
        {
            bool requirementCheck = CheckRequirement(requirements[i]);
            requirements[i].fulfilledLastCheck = requirementCheck;
            if (requirements[i].optional && requirementCheck == true)
            {
                optionalReqsFullfilled++;
            }
            else if (!requirements[i].optional && !requirementCheck)
            {
                checkFulfilled = false;
            }
        }
        if (checkFulfilled && optionalReqsFullfilled >= this.optionalsRequired)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Evaluates one requirement against the current scene; only the ACTOR_INTERACT branch changes
    /// state, through the prompt flags, the shared best score and lastInteractTime.
    /// </summary>
    private bool CheckRequirement(EventTriggerRequirement req)
    {
        //case 1: GlobalVariable
        if (req.requirementType == EventTriggerRequirement.RequirementType.GLOBAL_VARIABLE)
        {
            // The comparison is value against threshold: with GREATER_THAN and variableValue 2, a
            // stored 3 passes and a stored 2 fails.
            int gvValue = GlobalVariables.Instance.GetValue(req.variableName);
            if (req.evaluationMethod == EventTriggerRequirement.GVEvaluate.EQUALS)
            {
                return gvValue == req.variableValue;
            }
            else if (req.evaluationMethod == EventTriggerRequirement.GVEvaluate.GREATER_THAN)
            {
                return gvValue > req.variableValue;
            }
            else if (req.evaluationMethod == EventTriggerRequirement.GVEvaluate.LESS_THAN)
            {
                return gvValue < req.variableValue;
            }
        }
        //case 2: ActorTriggerZone
        else if (req.requirementType == EventTriggerRequirement.RequirementType.ACTOR_IN_TRIGGER_ZONE)
        {
            if (req.Actors.Count > 0)
            {
                for (int i = 0; i < req.Actors.Count; i++)
                {
                    // Presence is tested by GameObject reference, so an actor counts only if one
                    // of its own colliders is inside, not a collider on a child object.
                    if (actorsInTriggerZone.Exists(x => x == req.Actors[i]) == false)
                        return false;
                }
                return true;
            }
            else
                return false;

        }
        else if (req.requirementType == EventTriggerRequirement.RequirementType.ACTOR_INTERACT)
        {
            // fulfilledExceptInteract comes from the previous frame's Update, so interaction is
            // offered only after every other requirement passed on the last check.
            if (!this.fulfilledExceptInteract || GameManager.Instance.PlayerOccupied)
                return false;

            Transform playerCameraTransform = Camera.main.transform;
            Vector3 thisPos = transform.position;
            // The vector from the camera to this object is used both for the alignment score and,
            // reversed, as the occlusion ray.
            Vector3 fromHeadToThis = thisPos - playerCameraTransform.position;
            for (int i = 0; i < req.Actors.Count; i++)
            {
                // Despite its name, this points from the actor to this object; it is used as a
                // distance here and, flattened, as the direction the actor must face below.
                Vector3 interactPointToActorPos = thisPos - req.Actors[i].transform.position;
                if (interactPointToActorPos.sqrMagnitude <= 3 * 3)
                { //must be within 3 meters radius
                    // Alignment between the camera-to-object direction and the look direction;
                    // 0.85 admits about 32 degrees off centre, and the value doubles as the score
                    // for choosing among events.
                    float posCos = Vector3.Dot(fromHeadToThis.normalized, LookAtTarget.LookDirection);
                    if (posCos >= 0.85f)
                    { //at least sortof in the right direction and no terrain/objects blocking...
                        LayerMask blockingLayers = LayersAndTags.AllSeeableLayers_Mask;
                        // The ray runs from this object back toward the camera over the full
                        // distance, so anything on the seeable layers in between makes this
                        // requirement fail for the frame.
                        if (Physics.Raycast(thisPos, -fromHeadToThis, fromHeadToThis.magnitude, blockingLayers)) return false; //collides with something
                        displayInteractButton = true;
                        // Every event that passes the range, angle and occlusion tests competes
                        // here, so the best-aligned one wins in LateUpdate even if it is not
                        // selected yet.
                        if (posCos > runningBestScore)
                        {
                            runningBestScore = posCos;
                            runningBestEvent = this;
                        }//keep track of the best one to display
                        // Only the event selected in the last LateUpdate, and only after the
                        // shared cooldown, goes on to test facing and button input.
                        if (EventPlay.bestInteractEvent == this
                            && Time.time > (lastInteractTime + interactCooldown))
                        { //NO MORE THAN ONE INTERACT EVENT AT A TIME!

                            // Both vectors are flattened onto the horizontal plane, so looking up
                            // or down does not affect the facing test.
                            Vector3 actorForward = Vector3.ProjectOnPlane(req.Actors[i].transform.forward, Vector3.up);
                            Vector3 horzActorToThis = Vector3.ProjectOnPlane(interactPointToActorPos, Vector3.up);
                            float rotationCos = Vector3.Dot(actorForward.normalized, horzActorToThis.normalized);
                            // A cosine of 0.2 means the actor faces within roughly 78 degrees of
                            // this object horizontally.
                            if (rotationCos >= 0.2f)
                            {
                                closeEnoughToButtonInteract = true;
                                if (PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT))
                                {
                                    displayInteractButton = false;
                                    closeEnoughToButtonInteract = false;
                                    // The time is stored in a static, so the cooldown applies to
                                    // every interact event, not just this one.
                                    lastInteractTime = Time.time;
                                    return true;
                                }
                            }
                            //NO TRIGGER! Wait for action...
                        }
                    }
                }
            }
            return false;
        }
        else if (req.requirementType == EventTriggerRequirement.RequirementType.CAMERA_LOOK_AT)
        {
            Transform playerCameraTransform = Camera.main.transform;
            Vector3 fromCameraToThis = transform.position - playerCameraTransform.position;
            // Squared lengths are compared so no square root is needed; with the default 70,
            // objects up to 70 metres away count.
            if (fromCameraToThis.sqrMagnitude <= req.lookAtDistance * req.lookAtDistance)
            {
                float posCos = Vector3.Dot(fromCameraToThis.normalized, playerCameraTransform.forward);
                if (posCos >= req.lookAtCos)
                { //at least sortof in the right direction and no terrain/objects blocking...
                    LayerMask blockingLayers = LayersAndTags.Terrain_Mask | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.PhysicsAndGraphicsCollider_Mask;
                    // The ray stops 0.3 metres short of the object, so geometry at the object's
                    // own position does not count as blocking the view.
                    if (Physics.Raycast(playerCameraTransform.position, fromCameraToThis, fromCameraToThis.magnitude - 0.3f, blockingLayers) == false)
                        return true;
                }
            }
            return false;
        }
        // Reached only when a global variable requirement's evaluationMethod matches none of the
        // three comparisons.
        Debug.LogError("All has failed.");
        return false;
    }
    private static EventPlay bestInteractEvent;//high score stuff
    /// <summary>
    /// Shared by all instances and compared against interactCooldown in the ACTOR_INTERACT check.
    /// </summary>
    private static float lastInteractTime = 0;
    private static EventPlay runningBestEvent = null;
    private bool displayInteractButton;
    private bool closeEnoughToButtonInteract;
    private bool fulfilledExceptInteract;
    /// <summary>
    /// Seconds the requirements have held without a break; any failed check in Update sets it back
    /// to 0.
    /// </summary>
    private float reqsFulfilledFor = 0;

    /// <summary>
    /// Public entry point that repeats Update's guard, so a non-repeatable event ignores calls
    /// after its first trigger. Calling it while the sequence is already running marks the time but
    /// does not restart the steps.
    /// </summary>
    public void TriggerEvent()
    {
        if (!triggered || repeatable)
        {
            triggered = true;
            isPlaying = true;
            timeTriggered = Time.time;
            StartEventCoroutine();
        }
    }
    /// <summary>
    /// Only the sequencing coroutine is stopped; steps already started run in their own coroutines
    /// and finish, while steps not yet reached never start.
    /// </summary>
    public void AbortEvent()
    {
        if (activeEventCoroutine != null)
            StopCoroutine(activeEventCoroutine);
        activeEventCoroutine = null;
        isPlaying = false;
    }
    private void StartEventCoroutine()
    {
        if (activeEventCoroutine == null)
            activeEventCoroutine = StartCoroutine(EventCoroutine());
    }
    /// <summary>
    /// Starts each step in its own coroutine without waiting for it, so TIMED waits add up from one
    /// step start to the next: waits of 1 and 2 seconds start the second step 3 seconds after the
    /// sequence begins.
    /// </summary>
    IEnumerator EventCoroutine()
    {
        for (int i = 0; i < eventsToPlay.Count; i++)
        {
            EventStep currentStep = eventsToPlay[i];
            // Cleared before the wait, so a later step set to wait on this one cannot see a stale
            // true from an earlier run.
            currentStep.finishedPlaying = false;
            //Wait conditions here!
            if (currentStep.whenToTriggerStep == EventStep.EventProgressMethod.TIMED)
            {
                if (currentStep.timedWaitBeforeStep > 0f)
                {
                    yield return new WaitForSeconds(currentStep.timedWaitBeforeStep);
                }
            }
            else if (currentStep.whenToTriggerStep == EventStep.EventProgressMethod.WAIT_FOR_PREVIOUS_EVENT_TO_FINISH && i > 0)
            {
                // On the first step this wait is skipped and the step starts at once; on later
                // steps it polls once per frame.
                while (!eventsToPlay[i - 1].finishedPlaying)
                {
                    yield return null; //wait until last one has finished
                }
            }
            StartCoroutine(PlaySingleEvent(currentStep)); //fire-and-forget
        }
        // Playback counts as finished once every step has been started, even while earlier steps
        // are still running, so IsDonePlaying can report true before the last actions complete.
        activeEventCoroutine = null;
        isPlaying = false;
    }
    /// <summary>
    /// Performs one step's action and, for dialogue, animation and audio, waits for it to end
    /// before setting finishedPlaying. Step kinds with no branch here, such as WAIT, only mark
    /// themselves finished.
    /// </summary>
    IEnumerator PlaySingleEvent(EventStep currentStep)
    {
        if (currentStep.typeOfEvent == EventStep.EventActionType.PLAY_DIALOGUE)
        {
            // A null request means nothing is waited on, and the step is marked finished at once.
            DialogueSystem.PlayRequest request = DialogueSystem.PlayDialogue(currentStep.queueDialogue, currentStep.tapeDialogue, currentStep.tapeDialogue, currentStep.objectToManipulate, null, currentStep.audioVolume);
            if (request != null)
                while (!request.finished)
                {
                    yield return new WaitForEndOfFrame();
                }
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_ENABLE)
        {
            currentStep.objectToManipulate.SetActive(true);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_DISABLE)
        {
            currentStep.objectToManipulate.SetActive(false);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_ANIMATION_PLAY)
        {
            Animation anim = currentStep.objectToManipulate.GetComponent<Animation>();
            anim.playAutomatically = false;
            anim.AddClip(currentStep.animationToPlay, currentStep.animationToPlay.name);
            // CompleteOthers queues this clip behind any clips already playing on that Animation,
            // and Clamp holds the final pose instead of looping.
            AnimationState state = anim.PlayQueued(currentStep.animationToPlay.name, QueueMode.CompleteOthers);
            state.wrapMode = WrapMode.Clamp;
            // The wait is counted from queuing, not from when the clip starts; after 98.5% of its
            // length the state is moved to the very end so the step finishes on the last pose.
            yield return new WaitForSeconds(currentStep.animationToPlay.length * 0.985f);
            state.normalizedTime = 0.999f;
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.AUDIO_PLAY)
        {
            currentStep.aSource.priority = 40; //Higher than ambient but lower than other SFX
            if (currentStep.audioToPlay != null)
                currentStep.aSource.clip = currentStep.audioToPlay;
            currentStep.aSource.Play();
            // With neither audioToPlay nor an existing clip, the source is played and the step
            // finishes without waiting.
            if (currentStep.aSource.clip != null)
                yield return new WaitForSeconds(currentStep.aSource.clip.length);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.AUDIO_PLAY_FABRIC)
        {
            // The step waits while the returned process stays active; a null process ends the step
            // at once.
            UnfabricPlayProcess process = UnfabricManager.PlayEvent(currentStep.audioEventName, currentStep.objectToManipulate);
            if (process != null)
                while (process.active)
                {
                    yield return new WaitForEndOfFrame();
                }
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.AUDIO_STOP_FABRIC)
        {
            UnfabricManager.StopEvent(currentStep.audioEventName, currentStep.objectToManipulate);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.CAMERA_SHAKE)
        {
            // Durations of at least 0.01 seconds produce a sustained shake, and anything shorter a
            // single impact, both centred on objectToManipulate.
            if (currentStep.durationWhereApplicable >= 0.01f)
                CameraShake.AddSustainedShake(currentStep.cameraShakeAmount, currentStep.range, currentStep.durationWhereApplicable, currentStep.objectToManipulate.transform.position);
            else
                CameraShake.AddImpactShake(currentStep.cameraShakeAmount, currentStep.range, currentStep.objectToManipulate.transform.position);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.VARIABLE_SET)
        {
            GlobalVariables.Instance.SetValue(currentStep.variableName, currentStep.variableValue);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.VARIABLE_ADD)
        {
            int val = GlobalVariables.Instance.GetValue(currentStep.variableName);
            // A negative stored value counts as 0 before the addition: stored -1 plus 2 gives 2,
            // while stored 3 plus 2 gives 5.
            if (val < 0)
                val = 0;
            val += currentStep.variableValue;
            GlobalVariables.Instance.SetValue(currentStep.variableName, val);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.SEND_MESSAGE)
        {
            // The message is sent to every component on the target; with no receiver it is ignored
            // instead of logging an error.
            currentStep.objectToManipulate.SendMessage(currentStep.magicWord, SendMessageOptions.DontRequireReceiver);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.ANIMATOR_TRIGGER)
        {
            // The Animator is searched on the target and its children, and the step does nothing
            // if none is found.
            Animator anim = currentStep.objectToManipulate.GetComponentInChildren<Animator>();
            if (anim != null)
                anim.SetTrigger(currentStep.animatorTrigger);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.SET_KINEMATIC)
        {
            currentStep.rigidbody.isKinematic = currentStep.setKinematic;
            // The DoorID lookup is on this event's own object, not on the rigidbody's.
            DoorID door = this.GetComponent<DoorID>();
            if (door != null)
                door.DoorOpened();
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.APPLY_FORCE)
        {
            // The push points from objectToManipulate toward the rigidbody; VelocityChange ignores
            // mass, so forceStrength 10 adds 10 metres per second in that direction.
            currentStep.rigidbody.AddForce((currentStep.rigidbody.position - currentStep.objectToManipulate.transform.position).normalized * currentStep.forceStrength, ForceMode.VelocityChange);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.BEHAVIOUR_ENABLE)
        {
            if (currentStep.objectToManipulate != null)
            {
                // The component is looked up by type name, and the enabled flag is set to the
                // opposite of disableBehaviour.
                Behaviour behave = (Behaviour)currentStep.objectToManipulate.GetComponent(currentStep.behaviourName);
                {
                    if (behave != null)
                        behave.enabled = !currentStep.disableBehaviour;
                }
            }
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.BLACK_SCREEN)
        {
            // Fades the first entry of the overlay list to the given blackness over
            // durationWhereApplicable seconds.
            OverlayImages.Instance.allOverlays[0].Fade(currentStep.blackness, currentStep.durationWhereApplicable);
        }
        else if (currentStep.typeOfEvent == EventStep.EventActionType.TRANSFORM_SET)
        {
            // World position and rotation are copied separately, so either can be kept as it was.
            if (currentStep.copyPosition)
                currentStep.objectToManipulate.transform.position = currentStep.transformToCopy.position;
            if (currentStep.copyRotation)
                currentStep.objectToManipulate.transform.rotation = currentStep.transformToCopy.rotation;
        }

        // WAIT_FOR_PREVIOUS_EVENT_TO_FINISH steps in EventCoroutine poll this flag.
        currentStep.finishedPlaying = true;
    }
    /// <summary>
    /// Jumps straight to the end state of enable and animation steps without running the sequence;
    /// other step kinds are skipped. It sets triggered but never isPlaying, so IsDonePlaying
    /// returns true right after.
    /// </summary>
    public void InstantFakePlay()
    {
        for (int i = 0; i < eventsToPlay.Count; i++)
        {
            EventStep currentStep = eventsToPlay[i];
            if (currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_ENABLE)
            {
                currentStep.objectToManipulate.SetActive(true);
            }
            else if (currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_ANIMATION_PLAY)
            {
                Animation anim = currentStep.objectToManipulate.GetComponent<Animation>();
                anim.playAutomatically = false;
                anim.AddClip(currentStep.animationToPlay, currentStep.animationToPlay.name);
                // PlayNow starts the clip at once, unlike the queued playback above, so the 0.999
                // jump applies to this clip immediately.
                AnimationState state = anim.PlayQueued(currentStep.animationToPlay.name, QueueMode.PlayNow);
                state.wrapMode = WrapMode.Clamp;
                state.normalizedTime = 0.999f;
            }
        }
        triggered = true;
    }
    /// <summary>
    /// False before any trigger and while the sequence is still starting steps.
    /// </summary>
    public bool IsDonePlaying()
    {
        return (triggered && !isPlaying);
    }
    /// <summary>
    /// Waits durationWhereApplicable seconds of level time, checking once per frame.
    /// </summary>
    IEnumerator LookAtEventProcess(EventStep eventStep)
    {
        float timeStarted = Time.timeSinceLevelLoad;
        while (timeStarted + eventStep.durationWhereApplicable > Time.timeSinceLevelLoad)
        {
            yield return null;
        }
    }
}

/// <summary>
/// Settings for one action; each action type reads only the fields it needs, and the rest are
/// ignored.
/// </summary>
[System.Serializable]
public class EventStep //makes this class serialized so it will show in list
{
    /// <summary>
    /// TIMED waits timedWaitBeforeStep seconds after the previous step starts; the other value
    /// waits for the previous step's finishedPlaying flag.
    /// </summary>
    public enum EventProgressMethod { TIMED, WAIT_FOR_PREVIOUS_EVENT_TO_FINISH };
    public EventProgressMethod whenToTriggerStep;
    //for all: 
    public float timedWaitBeforeStep;
    public GameObject objectToManipulate;
    //for the LookAtEvent
    public bool lookWithFlashlightToo;
    //for PlayEvents
    public string queueDialogue;
    public bool tapeDialogue;
    //for camera shake
    public float cameraShakeAmount;
    //for looking at an object
    public float cameraDrawnToObject;
    //for PlayAnimationClip
    public AnimationClip animationToPlay;
    public bool cameraAnimateWithObject;
    //for PlayAudioClip
    public AudioSource aSource;
    public AudioClip audioToPlay;
    //for IfVariable
    public string variableName;
    public int variableValue;
    //for SendMessage
    public string magicWord;
    //for FearInduce
    public float fearAmount;
    //for ANIMATOR_TRIGGER
    public string animatorTrigger;
    //for set kinematic enabled
    public bool xableOnAwake;
    public Rigidbody rigidbody;
    public bool setKinematic;
    //enable/disable behaviour
    public string behaviourName;
    public bool disableBehaviour;
    //position/rotation setter
    public Transform transformToCopy;

    /// <summary>
    /// Steps store this enum as its numeric value, so reordering members would change the meaning
    /// of saved steps; the two methods below map it to the DisplayType order.
    /// </summary>
    public enum EventActionType
    {
        WAIT, PLAY_DIALOGUE, ACTOR_WALK_TO_OBJECT, ACTOR_LOOK_AT_OBJECT,
        OBJECT_ENABLE, OBJECT_DISABLE, OBJECT_ANIMATION_PLAY,
        CAMERA_SHAKE, CAMERA_DRAWN_TO_OBJECT, CAMERA_RIDE_OBJECT,
        AUDIO_PLAY, AUDIO_PLAY_FABRIC, VARIABLE_SET, VARIABLE_ADD, SEND_MESSAGE, FEAR_INDUCE, ANIMATOR_TRIGGER, SET_KINEMATIC, APPLY_FORCE, AUDIO_STOP_FABRIC, BEHAVIOUR_ENABLE, BLACK_SCREEN, TRANSFORM_SET
    };
    /// <summary>
    /// Converts a raw EventActionType index into the display order: PLAY_DIALOGUE is raw 1 and
    /// becomes DisplayType.PLAY_DIALOGUE, which is 5. Kinds with no display entry, and indexes out
    /// of range, map to WAIT.
    /// </summary>
    public static DisplayType GetOrderedType(int index)
    {
        switch ((EventActionType)index)
        {
            case EventActionType.WAIT: return DisplayType.WAIT;
            case EventActionType.PLAY_DIALOGUE: return DisplayType.PLAY_DIALOGUE;
            case EventActionType.ACTOR_WALK_TO_OBJECT: return DisplayType.WAIT;//deprecated
            case EventActionType.ACTOR_LOOK_AT_OBJECT: return DisplayType.WAIT;//deprecated
            case EventActionType.OBJECT_ENABLE: return DisplayType.OBJECT_ENABLE;
            case EventActionType.OBJECT_DISABLE: return DisplayType.OBJECT_DISABLE;
            case EventActionType.OBJECT_ANIMATION_PLAY: return DisplayType.SCENE_ANIMATION_PLAY;

            case EventActionType.CAMERA_SHAKE: return DisplayType.CAMERA_SHAKE;
            case EventActionType.CAMERA_DRAWN_TO_OBJECT: return DisplayType.WAIT;//deprecated
            case EventActionType.CAMERA_RIDE_OBJECT: return DisplayType.WAIT;//deprecated

            case EventActionType.AUDIO_PLAY: return DisplayType.AUDIO_PLAY;
            case EventActionType.AUDIO_PLAY_FABRIC: return DisplayType.AUDIO_PLAY_FABRIC;
            case EventActionType.AUDIO_STOP_FABRIC: return DisplayType.AUDIO_STOP_FABRIC;

            case EventActionType.VARIABLE_SET: return DisplayType.VARIABLE_SET;
            case EventActionType.VARIABLE_ADD: return DisplayType.VARIABLE_ADD;
            case EventActionType.SEND_MESSAGE: return DisplayType.SEND_MESSAGE;
            case EventActionType.FEAR_INDUCE: return DisplayType.WAIT;//deprecated
            case EventActionType.ANIMATOR_TRIGGER: return DisplayType.ANIMATOR_TRIGGER;
            case EventActionType.SET_KINEMATIC: return DisplayType.SET_KINEMATIC;
            case EventActionType.APPLY_FORCE: return DisplayType.APPLY_FORCE;
            case EventActionType.BEHAVIOUR_ENABLE: return DisplayType.BEHAVIOUR_ENABLE;
            case EventActionType.BLACK_SCREEN: return DisplayType.BLACK_SCREEN;
            case EventActionType.TRANSFORM_SET: return DisplayType.TRANSFORM_SET;
        }
        return DisplayType.WAIT;
    }
    /// <summary>
    /// Inverse of GetOrderedType for a DisplayType index: 5 returns PLAY_DIALOGUE, raw value 1.
    /// Out-of-range indexes return WAIT, so a round trip is exact only for kinds that have a
    /// display entry.
    /// </summary>
    public static EventActionType GetRawType(int index)
    {
        switch ((DisplayType)index)
        {
            case DisplayType.WAIT: return EventActionType.WAIT;
            case DisplayType.PLAY_DIALOGUE: return EventActionType.PLAY_DIALOGUE;
            case DisplayType.OBJECT_ENABLE: return EventActionType.OBJECT_ENABLE;
            case DisplayType.OBJECT_DISABLE: return EventActionType.OBJECT_DISABLE;
            case DisplayType.SCENE_ANIMATION_PLAY: return EventActionType.OBJECT_ANIMATION_PLAY;

            case DisplayType.CAMERA_SHAKE: return EventActionType.CAMERA_SHAKE;

            case DisplayType.AUDIO_PLAY: return EventActionType.AUDIO_PLAY;
            case DisplayType.AUDIO_PLAY_FABRIC: return EventActionType.AUDIO_PLAY_FABRIC;
            case DisplayType.AUDIO_STOP_FABRIC: return EventActionType.AUDIO_STOP_FABRIC;

            case DisplayType.VARIABLE_SET: return EventActionType.VARIABLE_SET;
            case DisplayType.VARIABLE_ADD: return EventActionType.VARIABLE_ADD;
            case DisplayType.SEND_MESSAGE: return EventActionType.SEND_MESSAGE;
            case DisplayType.ANIMATOR_TRIGGER: return EventActionType.ANIMATOR_TRIGGER;
            case DisplayType.SET_KINEMATIC: return EventActionType.SET_KINEMATIC;
            case DisplayType.APPLY_FORCE: return EventActionType.APPLY_FORCE;
            case DisplayType.BEHAVIOUR_ENABLE: return EventActionType.BEHAVIOUR_ENABLE;
            case DisplayType.BLACK_SCREEN: return EventActionType.BLACK_SCREEN;
            case DisplayType.TRANSFORM_SET: return EventActionType.TRANSFORM_SET;
        }
        return EventActionType.WAIT;
    }

    /// <summary>
    /// Set to false when EventCoroutine reaches the step and to true at the end of PlaySingleEvent.
    /// </summary>
    public bool finishedPlaying; //meant to be used for coroutine loop...
    public EventActionType typeOfEvent = EventActionType.PLAY_DIALOGUE;
    public float durationWhereApplicable = 1;
    public float range = 30;
    public float audioVolume = 1;
    public string audioEventName = System.String.Empty;
    public float fearAllowFadeIn = 1;
    public float forceStrength = 10;
    public float blackness = 1;
    public bool copyPosition = true;
    public bool copyRotation = true;

    //=============For ordering:
    public enum DisplayType
    {
        WAIT, OBJECT_ENABLE, OBJECT_DISABLE, VARIABLE_SET, VARIABLE_ADD, PLAY_DIALOGUE,
        AUDIO_PLAY_FABRIC, AUDIO_STOP_FABRIC, AUDIO_PLAY, CAMERA_SHAKE, BLACK_SCREEN,
        ANIMATOR_TRIGGER, SCENE_ANIMATION_PLAY, TRANSFORM_SET, BEHAVIOUR_ENABLE, SET_KINEMATIC,
        APPLY_FORCE, SEND_MESSAGE
    };
    public DisplayType tempOrderedType;
}
