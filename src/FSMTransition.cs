/*
 * Links a from state to a target state, with the trigger supplied as delegates. Each transition
 * registers itself with the machine when it is constructed. The machine calls InitCheck when the
 * from state or one of its parent groups starts, and calls CheckTriggered every frame while no
 * target is pending. MultipleStateCharacterTransition builds one CharacterTransition per source
 * state, all sharing the same delegates.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class FSMTransition {
	
	public FSMState fromState;
	public FSMState toState;

	public bool skipEnding;
	initDelegate InitMethod;
	checkDelegate CheckMethod;
	
	bool delegatesSet;

    public FSMTransition(FSMMachine fsm, FSMState fromState, FSMState toState, bool skipEnding)
    {
        fsm.RegisterSelfAsTransition(this);
        this.fromState = fromState;
        this.toState = toState;
        this.skipEnding = skipEnding;
    }

	public delegate bool checkDelegate ();
	public delegate void initDelegate ();
	
	public bool CheckTriggered (){
		if (CheckMethod != null){
			// Without a check delegate, this logs an error on every poll and never fires.
			return CheckMethod ();
		} else {
			UnityEngine.Debug.LogError ("No trigger check defined for transition to " + toState.stateName);
			return false;
		}
		
	}
	
	public void InitCheck (){
		if (InitMethod != null){
			InitMethod ();
		}
	}
	
	public void SetDelegates (initDelegate initParam, checkDelegate checkParam){
		if (delegatesSet){
			// A second call is reported, but it still replaces both delegates.
			UnityEngine.Debug.LogError ("Delegates set twice for transition " + fromState.stateName + 
			                                                         " > " + toState.stateName);
		}
		InitMethod = initParam;
		CheckMethod = checkParam;
		delegatesSet = true;
	}
	
	public static void MultipleStateCharacterTransition (FSMMachine fsm, List<FSMState> transitionFrom, FSMState transitionTo, bool skipEnding,
        Character c, initDelegate initDelegate, checkDelegate checkDelegate){
		IEnumerable<CharacterTransition> transitions = 
			from t in transitionFrom
			select new CharacterTransition (fsm, t, transitionTo, skipEnding, c);

			// The query is lazy, so iterating it is what constructs, and therefore registers, each
			// transition.
			foreach (CharacterTransition t in transitions){
					t.SetDelegates (initDelegate, checkDelegate);
			}
	}
}
