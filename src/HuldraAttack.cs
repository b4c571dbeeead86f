/*
 * Attack state. On entry it clears the kill flag, plays a scream and starts a coroutine that
 * re-paths toward the player once per second. Each update checks for a kill within killRange and
 * switches to walking straight at the player when required. It also caps her sprint after light
 * hurts her and publishes her distance. Leaving stops the coroutine and her walking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Let's alternate between stopping and going
/// </summary>
public class HuldraAttack : FSMState
{
    private Huldra huldra;
    private Coroutine pathUpdate;
    private float movementUpdateRate = 1f;
    private bool pathingRunning;
    public bool kill;

    public HuldraAttack(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Attack";
        this.huldra = huldra;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        kill = false;

        // Play Scream
        UnfabricManager.PlayEvent("HuldraScream", huldra.gameObject);

        pathUpdate = huldra.StartCoroutine(AttackPathUpdate(movementUpdateRate));

        return base.EnterStateCoroutine();
    }

    protected override void StateUpdate()
    {
        var vectorDistance = huldra.PlayerCharacter.transform.position - huldra.transform.position;
        var distance = vectorDistance.magnitude;
        // Kill the player when close
        if (distance < huldra.killRange && !kill)
        {
            if (!GameManager.Instance.PlayerOccupied)
            {
                // Set once, so the death message, sounds and achievement fire a single time; it
                // also ends the path loop and keeps the direct walk.
                kill = true;
                huldra.PlayerCharacter.SendMessage("Die", 5f);
                UnfabricManager.PlayEvent("DeathFromHuldra");
                UnfabricManager.PlayEvent("DeathMusic");
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_HULDRA);
            }
        }

        // Walks straight at the player and stops pathing when charging has been possible for 0.5 s
        // or after a kill; otherwise path updates run.
        if (huldra.playerChargable.TimeTrueFor > 0.5f || kill)
        {
            if (pathingRunning)
            {
                pathingRunning = false;
                if (pathUpdate != null)
                    huldra.StopCoroutine(pathUpdate);
                huldra.StopWalking();
            }
            // animate towards player
            huldra.SetMovement(Vector3.ProjectOnPlane(vectorDistance, Vector3.up).normalized, 1f, 0f);
        }
        else if (!pathingRunning)
        {
            // The coroutine sets pathingRunning before its first yield, so this restarts it once
            // rather than every frame.
            pathUpdate = huldra.StartCoroutine(AttackPathUpdate(movementUpdateRate));
        }

        if (!huldra.immuneToLight)
            huldra.SprintWeight = Mathf.Min(huldra.SprintWeight, Mathf.Clamp01(huldra.beingHurt.TimeSinceTrue));
        huldra.Animator.SetBool("LightHurt", huldra.beingHurt.TimeSinceTrue < 0.5f && !huldra.immuneToLight);
      
        GlobalVariables.Instance.SetValue("HuldraDistance", (int)(huldra.transform.position - huldra.PlayerCharacter.transform.position).magnitude);
    }

    private IEnumerator AttackPathUpdate(float delay)
    {
        pathingRunning = true;
        while (kill == false)
        {
            // Aims one unit in front of the player rather than at their position.
            Vector3 goalPos = huldra.PlayerCharacter.transform.position + huldra.PlayerCharacter.transform.forward;

            huldra.MoveTo(goalPos, 1f);

            yield return new WaitForSeconds(delay);
        }
    }


    protected override IEnumerator ExitStateCoroutine()
    {
        pathingRunning = false;
        if (pathUpdate != null)
            huldra.StopCoroutine(pathUpdate);
        huldra.StopWalking();

        return base.ExitStateCoroutine();
    }
}
