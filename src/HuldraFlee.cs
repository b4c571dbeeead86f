/*
 * Flee state. On entry it plays a pain sound if she is hurt, clears finishedFleeing and sends her
 * along a path to the spot chosen by FindFleePath. The path's end callback sets finishedFleeing,
 * which HuldraFSM reads to move her to hiding. Staying hurt for over 0.5 s after 60% of the path
 * makes her immune to light.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StatueAnimationStates = StatueAnimationController.States;
using UnityEngine.Assertions;

public class HuldraFlee : FSMState
{
    private readonly Huldra huldra;
    private const float hidingRange = 30f;
    public bool finishedFleeing;

    private Vector3 fleeTarget = Vector3.zero;

    public HuldraFlee(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Flee";
        this.huldra = huldra;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        if (huldra.beingHurt.IsTrue)
		{ 
            // Play audio
			UnfabricManager.PlayEvent("HuldraPain", huldra.gameObject);
        }

        finishedFleeing = false;
        FindFleePath();
        yield break;
    }

    protected override void StateUpdate()
    {
        // Repeats the pain sound whenever it has finished and she is still hurt.
        if (huldra.beingHurt.IsTrue && !huldra.immuneToLight && !UnfabricManager.IsEventActive("HuldraPain", huldra.gameObject))
            UnfabricManager.PlayEvent("HuldraPain", huldra.gameObject);

        if (huldra.beingHurt.TimeTrueFor > 0.5f && huldra.PathProgress > 0.6f)
        {
            BecomeImmune();
        }

        GlobalVariables.Instance.SetValue("HuldraDistance", (int)(huldra.transform.position - huldra.PlayerCharacter.transform.position).magnitude);
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        return base.ExitStateCoroutine();
    }

    private void FindFleePath()
    {
        Vector3 playerTorsoPos = huldra.PlayerCharacter.transform.position;
        Vector3 awayFromPlayer;
        awayFromPlayer = Vector3.ProjectOnPlane(huldra.transform.position - playerTorsoPos, Vector3.up).normalized;

        var bestSpot = 0;
        float bestValue = float.PositiveInfinity;
        for (var i = 0; i < huldra.hidingSpots.Length; i++)
        {
            Vector3 hidingSpotPosition = huldra.hidingSpots[i].position;
            var playerhidingSpotDist = Vector3.Distance(playerTorsoPos, hidingSpotPosition);
            // Only spots more than 30 units from the player qualify; if none does, the first spot
            // is used.
            if (playerhidingSpotDist > hidingRange)
            {
                var distanceToSpot = Vector3.Distance(hidingSpotPosition, huldra.transform.position);
                var direction = Vector3.Dot((hidingSpotPosition - huldra.transform.position).normalized, awayFromPlayer);
                // Lower scores win: distance minus ten times how directly the spot lies away from
                // the player. A spot 20 units straight away scores 10, while one 15 units toward
                // the player scores 25.
                if (distanceToSpot - direction * 10 < bestValue)
                {
                    bestValue = distanceToSpot - direction * 10;
                    bestSpot = i;
                }
            }
        }

        fleeTarget = huldra.hidingSpots[bestSpot].position;
        huldra.MoveTo(fleeTarget, 1f, 1f, PathEnd, true);
    }

    private void BecomeImmune()
    {
        huldra.immuneToLight = true;
        Debug.Log("HULDRA BECAME IMMUNE TO LIGHT");
    }

    public void PathEnd(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        // Set whatever the completion status is.
        finishedFleeing = true;
    }
}
