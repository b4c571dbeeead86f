/*
 * Hidden state. On entry she is parked 10000 units below the world and a random wait is chosen.
 * Once the wait passes, the state flags readyToAttackAgain and either makes her immune to light,
 * if she is being bothered, or teleports her to the best-scored hiding spot. It reports a distance
 * of 100 meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StatueAnimationStates = StatueAnimationController.States;

public class HuldraHidden : FSMState
{
    private readonly Huldra huldra;
    private float waitTime = 3f;
    public bool readyToAttackAgain;

    public HuldraHidden(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Hidden";
        this.huldra = huldra;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        readyToAttackAgain = false;
        // After more than 5 s without a huntable player the wait is 6 to 9 s; otherwise it is 2 to
        // 12 s.
        if (huldra.playerIsHuntable.TimeSinceTrue > 5)
        {
            waitTime = Random.Range(6f, 9f);
        }
        else
            waitTime = Random.Range(2f, 12f);
        huldra.transform.position = Vector3.down * 10000;
        yield break;
    }

    protected override void StateUpdate()
    {

        if (GetTimeInState() > waitTime)
        {
            readyToAttackAgain = true;
            if (huldra.beingBothered.IsTrue)
                huldra.immuneToLight = true;
            else
                TeleportToIdealSpot();
        }
        GlobalVariables.Instance.SetValue("HuldraDistance", 100);
    }

    private void TeleportToIdealSpot()
    {
        var bestSpot = 0;
        var bestValue = float.NegativeInfinity;
        for (var i = 0; i < huldra.hidingSpots.Length; i++)
        {
            var toSpot = huldra.hidingSpots[i].position - huldra.PlayerCharacter.transform.position;
            toSpot.y = 0;
            var distanceFromPlayer = toSpot.magnitude;
            var cameraForward = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up);
            var directionValue = Vector3.Dot(cameraForward, toSpot.normalized);
            // Spots beside or behind the camera's view score 1, falling to 0 straight ahead. Spots
            // within 20 units take -10, and farther ones lose 0.01 per unit. A spot 50 units
            // behind scores 0.5; one 30 units ahead scores -0.3.
            var lookingFactor = 1f - Mathf.Max(directionValue, 0f);
            var distanceFactor = -0.01f * distanceFromPlayer;

            if (distanceFromPlayer < 20)
                distanceFactor = -10;

            var value = lookingFactor + distanceFactor;

            if (value > bestValue)
            {
                bestValue = value;
                bestSpot = i;
            }
        }

        var rigidbodyInHuldra = huldra.GetComponent<Rigidbody>();
        if (rigidbodyInHuldra != null)
        {
            // Clears leftover velocity so she does not keep moving after the teleport.
            rigidbodyInHuldra.velocity = Vector3.zero;
        }

        huldra.transform.position = huldra.hidingSpots[bestSpot].position;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}
