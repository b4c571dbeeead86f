using UnityEngine;

/// <summary>
/// A tree a fairy can possess; it animates only while possessed.
/// </summary>
public class Treant : MonoBehaviour
{
    public void Active(bool active)
    {
        foreach (Animator animator in GetComponentsInChildren<Animator>())
            animator.enabled = active;
    }
}
