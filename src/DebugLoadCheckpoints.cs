/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;

public class DebugLoadCheckpoints : MonoBehaviour {
#region MEMBER VARIABLES
#endregion //MEMBER VARIABLES
#region MONOBEHAVIOUR METHODS
#endregion //MONOBEHAVIOUR METHODS
#region METHODS
#endregion //METHODS
}
