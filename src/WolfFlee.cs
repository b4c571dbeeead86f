/*
 * Flee state. On entry the wolf stops and plays a pain sound. On each update it runs at full
 * sprint away from the player, growls whenever neither sound is playing, and calls Roll(3) once it
 * is more than 45 units from the player.
 */
using UnityEngine;
using System.Collections;

public class WolfFlee : FSMState
{
    private Wolf wolf;

    private float lastPathfind;


    public WolfFlee(FSMMachine fsm, Wolf wolf)
        : base(fsm)
    {
        this.stateName = "Flee";
        this.wolf = wolf;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        wolf.StopWalking();

        UnfabricManager.PlayEvent("WolfPain", this.wolf.gameObject);
        yield break;
    }

    protected override void StateUpdate()
    {
        Vector3 target;

        Vector3 fleeDir;
        Vector3 toFleeDir = Vector3.ProjectOnPlane(wolf.transform.position - wolf.PlayerCharacter.transform.position, Vector3.up);
        fleeDir = toFleeDir.normalized;
        // This is the default target: 6 units directly away from the player, on the horizontal
        // plane.
        target = wolf.transform.position + fleeDir * 6f;

        if (Time.time > lastPathfind + 1.0f)
        {

            // Starting the best squared distance at 100 means only active hiding spots more than
            // 10 units from the player can replace the default. Among those, the one farthest from
            // the player wins.
            float maxDist = 100.0f;
            foreach (Transform hidingSpot in wolf.hidingSpots)
            {
                if (hidingSpot != null && hidingSpot.gameObject.activeInHierarchy)
                {
                    float dist = (hidingSpot.position - wolf.PlayerCharacter.transform.position).sqrMagnitude;
                    if (dist > maxDist)
                    {
                        maxDist = dist;
                        target = hidingSpot.position;
                    }
                }
            }
            // The comparison is on squared distance, so the wolf paths only when the target is
            // more than about 3.16 units away. The pathfind timer resets either way.
            if ((target - this.wolf.transform.position).sqrMagnitude > (10.0f))
            {
                wolf.MoveTo(target, 1.0f, 0.0f);
            }
            lastPathfind = Time.time;
        }
        wolf.SprintWeight = 1.0f;
        wolf.SneakWeight = 0.0f;
        wolf.InputWeight = 1.0f;


        if (!UnfabricManager.IsEventActive("WolfPain", wolf.gameObject)
            && !UnfabricManager.IsEventActive("WolfLowGrowl", wolf.gameObject))
        {
            UnfabricManager.PlayEvent("WolfLowGrowl", wolf.gameObject);
        }

        if ((this.wolf.transform.position - wolf.PlayerCharacter.transform.position).magnitude > 45.0f)
        {
            wolf.Roll(3.0f);
        }

    }

    protected override IEnumerator ExitStateCoroutine()
    {
        wolf.StopWalking();
        yield break;
    }
}
