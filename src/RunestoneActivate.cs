/*
 * The first time a Player-tagged collider enters, it rewinds four particle systems to time 0 and
 * plays them with their children. The activated flag stops any further entry from replaying them.
 */
using UnityEngine;

public class RunestoneActivate : MonoBehaviour {

    public ParticleSystem one;
    public ParticleSystem two;
    public ParticleSystem three;
    public ParticleSystem four;

    private bool activated;
	
    void OnTriggerEnter(Collider col)
    {
        if (!activated)
        {
            if(col.tag == "Player")
            {
                one.time = 0;
                one.Play(true);

                two.time = 0;
                two.Play(true);

                three.time = 0;
                three.Play(true);

                four.time = 0;
                four.Play(true);

                activated = true;
            }
        }
    }

}
