/*
 * Pressing Return puts the object back at the position it had in Awake and restarts its Animation
 * from the beginning.
 */
using UnityEngine;

public class RailCameraAnimation : MonoBehaviour
{
    Animation animation;
    Vector3 startPosition = Vector3.zero;

    void Awake ()
    {
        animation = GetComponent<Animation>();
        startPosition = transform.position;
    }

	// Update is called once per frame
	void Update ()
    {
	    if(Input.GetKeyDown(KeyCode.Return))
        {
            animation.Stop();
            transform.position = startPosition;
            animation.Play();
        }
	}
}
