/*
 * Guard state: the boar walks to bestGuardPoint, grunts, and stomps while standing still with the
 * player in range, then raises the public attack flag that BoarFSM checks before escalating.
 * Movement runs through MoveTo with OnEndMove as the completion callback, and that callback clears
 * the moving flag, which gates both new paths and the stomp timer.
 */
using System.Collections;
using UnityEngine;

public class BoarStateDefending : FSMState
{

    private readonly Boar boar;
    private bool moving;
    private int stompCount;
    private float stompCountdown = 3f;
    private float gruntCooldown;
    private float pathCooldown;

    public bool attack;

    public BoarStateDefending(FSMMachine fsm, Boar boar) : base(fsm)
    {
        stateName = "BoarDefending";
        this.boar = boar;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        moving = false;
        attack = false;
        stompCount = 0;
        // The first stomp waits 10 seconds; after a stomp the wait is 3 to 7 seconds, and after
        // arriving at a point it is 1 to 3.
        ResetStompCountdown(10, 10);
        gruntCooldown = 3;
        pathCooldown = 0;
        UnfabricManager.PlayEvent("BoarScreech", boar.gameObject);

        yield break;
    }

    protected override void StateUpdate()
    {
        Vector3 playerPos = boar.PlayerCharacter.transform.position;
        Vector3 dirToPlayer = boar.transform.position - boar.PlayerCharacter.transform.position;

        float distAfterFlashlight = dirToPlayer.magnitude;
        // A flashlight on the boar makes the player count as 2 units closer for stomping and
        // attacking.
        if (boar.PlayerCharacter.Flashlight.ShiningOnObject(boar.transform.position + Vector3.up))
        {
            distAfterFlashlight -= 2;
        }

        float distToClosestPoint = Vector3.ProjectOnPlane(boar.bestGuardPoint.position - boar.transform.position, Vector3.up).magnitude;

        boar.Movement.behaviourOptions.lockOn = !moving || GetTimeInState() < 3;

        // Sprint grows with distance to the guard point, e.g. 9 units gives 0.2, and is capped at
        // 0.3; it is also limited to 0.05 per second spent in the state, so 2 seconds in it is at
        // most 0.1.
        float sprintWeight = Mathf.Clamp((distToClosestPoint - 5) * 0.05f, 0, 0.3f);
        boar.SprintWeight = Mathf.Min(sprintWeight, GetTimeInState() * 0.05f);

        gruntCooldown -= Time.deltaTime;
        if (gruntCooldown < 0)
        {
            UnfabricManager.PlayEvent("BoarGrunt", boar.gameObject);
            gruntCooldown = Random.Range(0.3f, 1.8f);
        }

        pathCooldown -= Time.deltaTime;
        if (distToClosestPoint > 1.5f && !moving && pathCooldown <= 0)
        {
            moving = true;
            boar.MoveTo(boar.bestGuardPoint.position, 1, 0, OnEndMove, false);
            pathCooldown = 1;
        }

        // The stomp timer only runs while the boar stands still, so walking pauses it.
        if (!moving)
        {
            stompCountdown -= Time.deltaTime;
        }

        if (!moving && stompCountdown <= 0 && distAfterFlashlight <= boar.aggresiveRange)
        {
            stompCount++;
            boar.TriggerStomp();
            ResetStompCountdown(3, 7);
        }

        if (boar.playerIsHuntable.TimeTrueFor > 1)
        {
            // stompCount is only reset on entry, so three stomps during one stay are enough once
            // the player has been huntable for more than a second; attack is likewise only cleared
            // on entry.
            if (boar.playerInsideMyHouse.IsTrue || distAfterFlashlight < boar.attackRange || stompCount >= 3)
            {
                attack = true;
            }
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        boar.StopWalking();
        yield break;
    }

    private void OnEndMove(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        moving = false;
        ResetStompCountdown(1, 3);

        boar.SetMovement(Vector3.zero, 0, 0);
    }

    private void ResetStompCountdown(float minTime, float maxTime)
    {
        stompCountdown = Random.Range(minTime, maxTime);
    }
}
