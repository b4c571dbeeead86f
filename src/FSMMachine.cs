/*
 * Runs a hierarchical finite state machine as a Unity component. FSMState and FSMTransition
 * objects register themselves here while they are being constructed. StartMachine then closes
 * registration and enters either the first registered state or a nextState set earlier. Each
 * frame, Update polls the transitions that apply to the current state. When one fires, Update
 * stores its target in nextState and asks the current state to end; that state's own coroutine
 * later calls TransitionToNextState, which resolves groups down to a single state and starts it.
 * Update also restarts a state whose coroutine has stopped ticking, and reboots to the default
 * state if the current state is lost.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FSMMachine : MonoBehaviour {

	/// <summary>
	/// Filled by the FSMState constructor. The first entry becomes the default state in
	/// StartMachine.
	/// </summary>
	public List<FSMState> allStates = new List<FSMState>();
	private FSMState defaultState;
	public List<FSMTransition> allTransitions = new List<FSMTransition>();
	private bool initialized;
	
	/// <summary>
	/// Transitions whose fromState is the current state or one of its parent groups. This list is
	/// rebuilt each time a state starts.
	/// </summary>
	public List<FSMTransition> relevantTransitions = new List<FSMTransition>();
	
	public FSMState currentState;
	/// <summary>
	/// Pending target state. While it is null, Update keeps polling transitions.
	/// </summary>
	public FSMState nextState;
	
	/// <summary>
	/// These fields mirror the machine's state and are refreshed every Update so they can be
	/// watched in the inspector.
	/// </summary>
	public string StateName_DEBUG = string.Empty;
	public int numberOfStates_DEBUG;
	public int numberOfTransitions_DEBUG;
	public int numberOfRelevantTransitions_DEBUG;
	
	void Update(){
		// Polling happens only while no target is pending, so a second trigger cannot overwrite
		// the target while the current state is still ending.
		if (FSMState.NullOrUninitialized(nextState)){
			
			FSMTransition transition = CheckForTriggeredTransition ();
			
			if (transition != null){
				nextState = transition.toState;
				// This only flags the state. Its StartState coroutine finishes on a later frame
				// and then calls TransitionToNextState.
				currentState.BeginEndingState (transition.skipEnding);
			}
		}
		
		// Watchdog: KeepTime stamps lastIteration every frame, so a running state whose stamp is a
		// second or more old is treated as stalled. For example, lastIteration 10.0 at Time.time
		// 11.2 restarts the current state and drops any pending target.
		if (!FSMState.NullOrUninitialized (currentState) && currentState.isRunning && currentState.lastIteration <= Time.time - 1){
			nextState = null;
			SyncTransitionsOnStateStart ();
			StartCoroutine (currentState.StartState());
		}
		
		// After StartMachine the current state should always be valid, so if it is missing the
		// machine falls back to the default state.
		if (initialized && FSMState.NullOrUninitialized (currentState)){
			Debug.LogError (gameObject.name + "'s FSM mysteriously stopped working. Rebooting.");
			nextState = defaultState;
			TransitionToNextState ();
		}
		
		if (currentState != null){
			StateName_DEBUG = currentState.stateName;
		}
		
		numberOfStates_DEBUG = allStates.Count;
		numberOfTransitions_DEBUG = allTransitions.Count;
		numberOfRelevantTransitions_DEBUG = relevantTransitions.Count;
	}
	
	
	public void RegisterSelfAsState (FSMState newState){
		// Registration is closed once the machine has started, and duplicates are ignored.
		if (initialized){return;}
		if (!allStates.Contains (newState)){
			allStates.Add (newState);
		}
	}
	
	public void RegisterSelfAsTransition (FSMTransition newTransition){
		if (initialized){return;}
		if (!allTransitions.Contains(newTransition)){
			allTransitions.Add(newTransition);
		}
	}
	
	public void StartMachine (){
		if (initialized){return;}
		initialized = true;
		// The first state constructed becomes the default. If no states are registered, this index
		// throws.
		defaultState = allStates[0];
		// A nextState assigned before starting takes precedence over the default.
		if (FSMState.NullOrUninitialized (nextState)){nextState = defaultState;}
		TransitionToNextState ();
	}
	
	public void TransitionToNextState (){
		if (!initialized){return;}
		
		if (FSMState.NullOrUninitialized(nextState)){
			Debug.LogError ("State Machine attempted to transition to undefined state!");
			nextState = defaultState;
		}
		
		FSMState initialState = nextState;
		// Groups are never run themselves: the loop descends through each group's first child
		// until it reaches a non-group state. Because the check is an exact type match, subclasses
		// of FSMStateGroup are not descended.
		while (nextState.GetType() == typeof (FSMStateGroup)){
			nextState = (nextState as FSMStateGroup).GetHeir ();
			
			// An empty group, or one whose heir is itself, falls back to the default state.
			if (nextState == null || initialState == nextState){
				Debug.LogError (initialState.stateName + " does not contain any sub states!");
				nextState = defaultState;
				break;
			}
		}
		
		if (!FSMState.NullOrUninitialized (currentState)){
			Debug.Log ("FSM: transition from " + currentState.stateName + " to " + nextState.stateName);
		} else {
			Debug.Log ("FSM: starting FSM in " + nextState.stateName);
		}
		
			
		currentState = nextState;
		// Clearing nextState lets Update resume polling transitions.
		nextState = null;
		SyncTransitionsOnStateStart ();
		StartCoroutine (currentState.StartState());
	}
	
	void SyncTransitionsOnStateStart (){
		
		if (!initialized){return;}
		
		
		relevantTransitions.Clear ();
		
		List<FSMState> relevantFromStates = new List<FSMState> ();
		// Collects the current state and every ancestor group, so transitions defined on a group
		// apply to every state inside it.
		for (FSMState state = currentState; state != null; state = state.GetParentGroup ()){
			relevantFromStates.Add (state);
		}
		
		for (int i = 0; i < allTransitions.Count; i++){
			if (relevantFromStates.Contains (allTransitions[i].fromState)){
				// Lets each transition reset its check data when it becomes active.
				allTransitions[i].InitCheck();
				relevantTransitions.Add(allTransitions[i]);
			}
		}
		
		if (relevantTransitions.Count <= 0){
			Debug.LogWarning (currentState.stateName + " does not have any transitions.");
		}
	}
	
	FSMTransition CheckForTriggeredTransition (){
		if (!FSMState.NullOrUninitialized (currentState) && currentState.isRunning){
				
			// List order sets priority: the first transition whose check returns true wins.
			for (int i = 0; i < relevantTransitions.Count; i++){
				if (relevantTransitions[i].CheckTriggered()){
					return relevantTransitions[i];
				}
			}
		}
		
		return null;
	}
	
	public void SetState(FSMState newState)
	{
		// States that were never registered are ignored. Because skipEnding is false, the current
		// state still runs its exit coroutine.
		if (allStates.Contains(newState))
		{
			nextState = newState;
			currentState.BeginEndingState(false);
		}
	}
}
