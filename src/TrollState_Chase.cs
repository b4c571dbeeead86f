using UnityEngine;
using System.Collections;

/* TrollState_Chase
 * 
 * At this point, Troll has seen the player for a long enough time 
 * The player is close
 * 
 * Approach the player until kill range is in effect
 * 
 */

/// <summary>
/// At this point, Troll has seen the player for a long enough time or the player is close
/// 
/// Approach the player until kill range is in effect
/// </summary>
public class TrollState_Chase : FSMState {
	
	CH_TrollAI troll;
    float pathfindCooldown;
    float voiceCooldown;

    public bool kill;

    public TrollState_Chase(FSMMachine fsm) : base(fsm) {
        stateName = "state_Chase";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        troll.VoiceAnger();

        troll.StopWalking();

        kill = false;

        troll.Movement.behaviourOptions.lockOnTarget = troll.PlayerCharacter.gameObject;
        troll.Movement.behaviourOptions.lockOn = true;

        // Waits out whatever remains of a 3 second lock-on window: a player seen for 1.2 s gives
        // 1.8 s, one seen for 3 s or longer gives none. The clamp keeps the wait from going
        // negative.
        float waitTime = Mathf.Clamp(3 - troll.detectionLevel2.TimeTrueFor, 0, 3);

        yield return new WaitForSeconds(waitTime);

        troll.Movement.behaviourOptions.lockOn = false;

        // Set only after the lock-on wait, so an exit during that wait still clears it on the way
        // out.
        GlobalVariables.Instance.SetValue("TrollChasing", 1);
    }

    protected override void StateUpdate() {
        // Repaths at most every 2 seconds. The cooldown starts at zero, so the first update paths
        // straight away.
        if (pathfindCooldown <= 0) {
            troll.MoveTo(troll.lastSeenPlayerPos, 1, 1);
            pathfindCooldown = 2;
        }
        pathfindCooldown -= Time.deltaTime;

        //If player is chargeable and was seen recently, face the player
        if (troll.playerChargable.IsTrue && troll.detectionLevel1.TimeSinceTrue < 1) {
            troll.StopWalking();

            Vector3 lookDir = Vector3.ProjectOnPlane(troll.lastSeenPlayerPos - troll.transform.position, Vector3.up).normalized;
            troll.SetMovement(lookDir, 2);
        }

        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing()) {
                troll.VoiceAnger();
            }
            // The delay is rerolled even when the call is skipped because audio is already
            // playing, so a blocked call waits a whole new 5 to 20 seconds.
            voiceCooldown = Random.Range(5f, 20f);
        }
        voiceCooldown -= Time.deltaTime;

        //Update kill flag
        Vector3 playerDirection = troll.PlayerCharacter.transform.position - troll.transform.position;
        float playerDistance = playerDirection.magnitude;
        Vector3 playerDirectionNormalized = playerDirection.normalized;

        float killDistance = troll.Movement.ScaledRadius + troll.PlayerCharacter.Movement.ScaledRadius;
        // Kill needs three things: the gap is within the two scaled radii plus 2, the player was
        // seen in the last half second, and the player is in front (positive dot product). It is
        // recomputed every update.
        kill = playerDistance < killDistance + 2 && troll.detectionLevel1.TimeSinceTrue < 0.5f && Vector3.Dot(playerDirectionNormalized, troll.transform.forward) > 0;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.Movement.behaviourOptions.lockOn = false;

        troll.StopWalking();

        GlobalVariables.Instance.SetValue("TrollChasing", 0);
        yield break;
    }
}
