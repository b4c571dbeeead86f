/*
 * Fades animator layer 2's weight toward 1 while the child LipSync is playing and toward 0
 * otherwise. It changes by 0.5 per second, so a full change takes 2 s.
 */
using RogoDigital.Lipsync;
using UnityEngine;

public class KarenHeadLipsyncHack : MonoBehaviour {
    Animator animator;
    LipSync lipSync;
    int headLayer = 2;

    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        lipSync = GetComponentInChildren<LipSync>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	    // Both components are looked up once in Start; if either is missing, the layer weight is
	    // never touched.
	    if(lipSync != null && animator != null)
        {
            float weight = animator.GetLayerWeight(headLayer);
            float increment = Time.deltaTime * 0.5f;

            if(lipSync.isPlaying)
            {
                animator.SetLayerWeight(headLayer, Mathf.Clamp01(weight + increment));
            }
            else
            {
                animator.SetLayerWeight(headLayer, Mathf.Clamp01(weight - increment));
            }
        }
	}
}
