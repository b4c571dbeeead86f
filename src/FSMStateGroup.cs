/*
 * A state that only groups child states. The machine resolves it to its first registered child,
 * and transitions from the group apply to all of its descendants.
 */
using System.Collections.Generic;


public class FSMStateGroup : FSMState {
	
	List<FSMState> children = new List<FSMState> ();
	
	public FSMStateGroup (FSMMachine fsm, string name) : base (fsm) {
		this.stateName = name;
	}
	
	public void RegisterSelfAsChild (FSMState child){
		children.Add (child);
	}
	
	public FSMState GetHeir (){
		if (children.Count >= 1){
			return children[0];
		}
		return null;
	}
}
