using UnityEngine;
using System.Collections;

/// <summary>
/// Dissolves this object's renderer by driving the material's dissolve amount from 0 to 1 and
/// hides the renderer at the end. Reset makes it whole again.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class DissolveEffect : MonoBehaviour
{
    const string amountProperty = "_DissolveAmount";
    const string originProperty = "_DissolveOrigin";

    private Renderer rend;
    private Coroutine dissolving;

    void Awake()
    {
        rend = GetComponent<Renderer>();
    }

    /// <summary>
    /// Dissolves outwards from the object's own position.
    /// </summary>
    public void TriggerDissolve(float time)
    {
        TriggerDissolve(transform.position, time, false);
    }

    /// <summary>
    /// Dissolves outwards from origin over time seconds; reverse runs it backwards, making the
    /// object appear.
    /// </summary>
    public void TriggerDissolve(Vector3 origin, float time, bool reverse)
    {
        rend.material.SetVector(originProperty, origin);
        if (dissolving != null)
            StopCoroutine(dissolving);
        dissolving = StartCoroutine(Dissolve(time, reverse));
    }

    public void Reset()
    {
        if (dissolving != null)
            StopCoroutine(dissolving);
        dissolving = null;
        rend.material.SetFloat(amountProperty, 0f);
        rend.enabled = true;
    }

    IEnumerator Dissolve(float time, bool reverse)
    {
        rend.enabled = true;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            rend.material.SetFloat(amountProperty, reverse ? 1f - t / time : t / time);
            yield return null;
        }
        rend.material.SetFloat(amountProperty, reverse ? 0f : 1f);
        rend.enabled = reverse;
        dissolving = null;
    }
}
