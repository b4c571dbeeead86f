using UnityEngine;

/// <summary>
/// Controls a statue's animation. Only the nested States type is referenced (aliased by the Huldra
/// states); no state is named yet.
/// </summary>
public class StatueAnimationController : MonoBehaviour
{
    public enum States
    {
    }
}
