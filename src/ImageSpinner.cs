/*
 * Spins the object about its Z axis at BaseSpeed turns per second times a multiplier. The
 * multiplier eases toward the value given to SetSpeed.
 */
using UnityEngine;

public class ImageSpinner : MonoBehaviour {

    public float BaseSpeed = -0.25f;
    private float targetspeed = 1f;
    private float speedMlp = 1f;
    private float referencevelocity;

    // Update is called once per frame
    void Update () {
        // With BaseSpeed -0.25 and a multiplier of 1, the Z angle changes by -90 degrees per
        // second.
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + (new Vector3(0f, 0f, 360f) * Time.deltaTime * BaseSpeed * speedMlp));
        // SmoothDamp with 0.2 s smoothing makes a speed change take effect gradually rather than
        // at once.
        speedMlp = Mathf.SmoothDamp(speedMlp, targetspeed, ref referencevelocity, 0.2f);
    }

    public void SetSpeed(float f)
    {
        targetspeed = f;
    }
}
