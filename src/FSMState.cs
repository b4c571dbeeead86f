/*
 * Base class for states that FSMMachine runs as coroutines. Constructing a state registers it with
 * its machine. StartState then drives the whole life cycle: it resets the timers, waits out the
 * level's first second, runs the enter coroutine, and calls StateUpdate each frame until
 * BeginEndingState flags the end. It then runs the exit coroutine unless told to skip it, and
 * finally hands control back through fsm.TransitionToNextState. A side coroutine, KeepTime, stamps
 * lastIteration each frame so the machine can detect a stalled state.
 */
using System.Collections;

[System.Serializable]
public class FSMState {
	
	protected FSMStateGroup parentGroup;
	
	protected FSMMachine fsm;
	protected bool initialized;
		
	public bool isRunning;
	public float lastIteration;
	
	protected float timeEnterState;
	protected bool endState;
	protected bool skipEnding;
	
	public string stateName = "UNSPECIFIED STATE";
	
	private FSMState (){}
	public FSMState (FSMMachine fsm){
		this.fsm = fsm;
		// Construction order matters, because the first state constructed becomes the machine's
		// default.
		fsm.RegisterSelfAsState (this);
		ResetState ();
		// This is set last, so NullOrUninitialized treats the state as usable only after the
		// constructor has finished.
		initialized = true;
	}

    public static bool NullOrUninitialized(FSMState state)
    {
        if (state == null)
            return true;
        if (!state.initialized)
            return true;

        return false;
    }
	
	public void ResetState (){
		timeEnterState = UnityEngine.Time.timeSinceLevelLoad;
		endState = false;
		skipEnding = false;
	}
	

	public IEnumerator StartState (){
		ResetState ();
		isRunning = true;
		UnityEngine.Coroutine timing = fsm.StartCoroutine (KeepTime ());
		
		// I don't know why but for fresh FSMS I have to wait 1 second.
		if (UnityEngine.Time.timeSinceLevelLoad < 1){
			// For example, 0.3 seconds into the level this waits 0.7 seconds.
			yield return new UnityEngine.WaitForSeconds (1 - UnityEngine.Time.timeSinceLevelLoad);
		}
		
		yield return fsm.StartCoroutine (EnterStateCoroutine());
		
		while (!endState){
			StateUpdate ();
			yield return null;
		}
		
		if (!skipEnding){
			yield return fsm.StartCoroutine (ExitStateCoroutine());
		}
		
		isRunning = false;
		fsm.StopCoroutine (timing); // NB: timing is our keep time coroutine!
		fsm.TransitionToNextState ();
	}
	
	protected virtual IEnumerator EnterStateCoroutine () {yield break;}
	
	protected virtual void StateUpdate () {}
	
	protected virtual IEnumerator ExitStateCoroutine () {yield break;}
	
	
	public void BeginEndingState (bool skipEnding){
		if (isRunning){
			// The update loop sees this flag on its next frame. skipEnding then decides whether
			// ExitStateCoroutine runs.
			endState = true;
			this.skipEnding = skipEnding;
		} else {
			UnityEngine.Debug.LogError ("Tried to end " + stateName + " when it wasn't even running.");
		}
	}
	
	public void SetParentGroup (FSMStateGroup stateGroup){
		// Only the first group assigned is kept, and the state joins that group's children. The
		// order of these calls therefore decides which child a group starts in.
		if (parentGroup == null){
			 parentGroup = stateGroup;
			stateGroup.RegisterSelfAsChild (this);
		}
	}
	
	public FSMStateGroup GetParentGroup (){
		return parentGroup;
	}
	
	public float GetTimeInState () {
		if (isRunning){
			// Measured from the last ResetState, which is the latest StartState. Returns 0
			// whenever the state is not running.
			return UnityEngine.Time.timeSinceLevelLoad - timeEnterState;
		}
		return 0;
	}
	
	IEnumerator KeepTime (){
		while (true){
			lastIteration = UnityEngine.Time.time;
			yield return null;
			
		}
	}
}
