/*
 * Wait state. The wolf keeps looking at the player, and every two seconds it picks the active
 * waiting spot nearest the player; if there is none, it stays where it is. Exit clears lock-on so
 * it does not carry over into the next state.
 */
using UnityEngine;
using System.Collections;

public class WolfWait : FSMState
{
    private Wolf wolf;

    private float lastPathfind;

    public WolfWait(FSMMachine fsm, Wolf wolf)
        : base(fsm)
    {
        this.stateName = "Wait";
        this.wolf = wolf;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        wolf.StopWalking();
        yield break;
    }

    protected override void StateUpdate()
    {
        Vector3 target = wolf.PlayerCharacter.transform.position;
        wolf.SetLookAtTarget(target + Vector3.up * 2.0f);
        if (Time.time > lastPathfind + 2.0f)
        {


            Vector3 gotoWaitingSpot = wolf.transform.position;

            float minDist = float.PositiveInfinity;
            for (int i = 0; i < wolf.waitingSpots.Count; i++)
            {
                if (wolf.waitingSpots[i] != null && wolf.waitingSpots[i].gameObject.activeInHierarchy)
                {
                    float dist = (wolf.waitingSpots[i].position - target).sqrMagnitude;

                    if (dist < minDist)
                    {
                        minDist = dist;
                        gotoWaitingSpot = wolf.waitingSpots[i].position;
                    }
                }
            }

            float travelDistance = (gotoWaitingSpot - this.wolf.transform.position).magnitude;
            if (travelDistance > 2.0f)
            {
                // The second MoveTo argument scales with distance and caps at 1 from 10 units up.
                // The third is 0.3 beyond 8 units. A spot 5 units away gives 0.5 and 0, and one 12
                // units away gives 1 and 0.3.
                wolf.MoveTo(gotoWaitingSpot, Mathf.Clamp01(travelDistance * 0.1f), travelDistance > 8.0f ? 0.3f : 0f);
                wolf.Movement.behaviourOptions.lockOn = false;
            }
            else
            {
                // Within 2 units of the spot the wolf stops pathing and locks on to the player
                // instead.
                wolf.Movement.behaviourOptions.lockOnTarget = wolf.PlayerCharacter.gameObject;
                wolf.Movement.behaviourOptions.lockOn = true;
            }
            lastPathfind = Time.time;
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        wolf.StopWalking();
        wolf.Movement.behaviourOptions.lockOn = false;
        yield break;
    }
}
