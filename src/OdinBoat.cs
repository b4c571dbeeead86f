/*
 * Plays a timed effect sequence on the boat: smoke and a dissolve start together, fire replaces
 * the smoke after half a second, and the fire stops two seconds after that.
 */
using UnityEngine;
using System.Collections;

public class OdinBoat : MonoBehaviour
{
    public DissolveEffect Dissolve;
    public GameObject fireHolder;
    public GameObject smokeHolder;

    public Renderer boatRender;

    Material material { get { return boatRender != null ? boatRender.material : null; } }

    void Start()
    {

    }

    void Activate()
    {
        StartCoroutine(ActivateRoutine());
    }

    IEnumerator ActivateRoutine()
    {
        PlayOnObject(smokeHolder, true);
        Dissolve.TriggerDissolve(1);
        yield return new WaitForSeconds(0.5f);
        PlayOnObject(fireHolder, true);
        PlayOnObject(smokeHolder, false);
        yield return new WaitForSeconds(2f);
        PlayOnObject(fireHolder, false);
    }

    /// <summary>
    /// A null holder falls back to this object, so its own child particle systems are played or
    /// stopped instead.
    /// </summary>
    void PlayOnObject(GameObject holder, bool play = true)
    {
        var particles = (holder != null ? holder : gameObject).GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem p in particles)
            if (play) p.Play(); else p.Stop();
    }
}
