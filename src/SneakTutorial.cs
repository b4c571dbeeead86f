/*
 * Fills a detection meter while the player is seen and plays a failure cutscene once the meter
 * passes its limit. After that it stops checking.
 */
using UnityEngine;

public class SneakTutorial : MonoBehaviour
{
    public Player Player = null;
    public CinemaDirector.Cutscene failure;

    Vector3 position
    {
        get{return transform.position;}
    }

    private float detectionlevel = 0f;
    private float detectedlimit = 1f;

    public float Detectionrange = 10f;
    public float detectionvalue = 0f;

    private bool active = true;
    private void Update()
    {
        if(Player == null)
        return;

        if(!active)
        return;

        Vector3 playerpos = Player.transform.position;
        // Flattens the player position to this object's height so the angle is measured
        // horizontally.
        playerpos = new Vector3(playerpos.x, position.y, playerpos.z);

        Vector3 pos = position;
        Vector3 dir = (playerpos - pos).normalized;
        const float fov = 150f;

        // Acos returns radians; the factor converts them to degrees, and the result is clamped to
        // the range 0 to 150.
        float angletoplayer = Mathf.Clamp(Mathf.Acos(Mathf.Clamp(Vector3.Dot(dir, transform.forward), -1f, 1f)) * 57.2957795f,0,fov);

        // Squared falloff: 0° gives 1, 75° gives 0.25, and 150° gives 0.
        float angleWeight = (1 - (angletoplayer / fov));
        angleWeight *= angleWeight;


        float distanceWeight = Mathf.Clamp01(1 - (Vector3.Distance(Player.transform.position,position) / Detectionrange));

        // The 0.2 base means a player straight ahead always exceeds 1. For example, angle 0 with
        // zero Detection and zero distance weight gives 1.2, which fills the limit of 1 in about
        // 0.83 seconds.
        detectionvalue = angleWeight + (Player.Detection * 0.5f) + (distanceWeight* 0.5f) + 0.2f;

        if(detectionvalue > 1f)
        {
            detectionlevel += detectionvalue * Time.deltaTime;

            if(detectionlevel > detectedlimit)
            {
                failure.Play();
                active = false;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(position, Detectionrange);
    }
}
