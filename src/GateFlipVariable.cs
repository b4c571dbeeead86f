/*
 * When the player leaves this trigger, sets a global variable to onValue if they left on the
 * onDirection side of the gate, or to offValue otherwise.
 */
using UnityEngine;



public class GateFlipVariable : MonoBehaviour 
{
#region MEMBER VARIABLES
	public int onValue = 1;
	public int offValue = 0;
	public Vector3 onDirection = Vector3.forward;
	public string variableName;
#endregion //MEMBER VARIABLES

#region MONOBEHAVIOUR METHODS
	void OnTriggerExit( Collider col )
	{
		if( col.tag == "Player" )
		{
			// onDirection is in local space; a player exactly level with the gate's plane counts
			// as on.
			var isOn = Vector3.Dot( transform.TransformDirection( onDirection.normalized ), (col.transform.position - transform.position).normalized ) >= 0 ;
			
			if(isOn)
			{
				GlobalVariables.Instance.SetValue(variableName, onValue);
			}
			else
			{
				GlobalVariables.Instance.SetValue(variableName, offValue);
			}
		}
	}
#endregion //MONOBEHAVIOUR METHODS

}
