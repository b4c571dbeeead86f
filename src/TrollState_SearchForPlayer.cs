using UnityEngine;
using System.Collections;

/* TrollState_SearchForPlayer
 * 
 * At this point Troll has lost track of the player while in other AI states.
 * The states that chose this mode are:
 * 
 * @Investigate (if it never saw the player)
 * @Chase (if it ever lost the player for a little bit)
 * 
 * Good idea to use non-traditional pip-head animations here
 * 
 */

/// <summary>
/// At this point Troll has lost track of the player while in other AI states.
/// The states that chose this mode are:
/// 
/// @Investigate (if it never saw the player)
/// @Chase (if it ever lost the player for a little bit)
/// 
/// Good idea to use non-traditional pip-head animations here
/// </summary>
public class TrollState_SearchForPlayer : FSMState {

	CH_TrollAI troll;
    float pathfindCooldown;
    float voiceCooldown;

    public TrollState_SearchForPlayer(FSMMachine fsm) : base(fsm) {
        stateName = "state_SearchForPlayer";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        yield break;
    }

    protected override void StateUpdate() {
        // Repaths every 2 seconds, either when idle or while level 1 detection is true again, so a
        // fresh sighting pulls the search to the new position.
        if (pathfindCooldown <= 0 && (!troll.IsWalking.IsTrue || troll.detectionLevel1.IsTrue)) {
            // The search spreads out with time since the last sighting: at 3 seconds the range is
            // 2 + 6 = 8, giving ±8 on x and z around the last seen position.
            float randRange = 2 + troll.detectionLevel1.TimeSinceTrue * 2;
            Vector3 randPos = new Vector3(Random.Range(-randRange, randRange), 0, Random.Range(-randRange, randRange));
            troll.MoveTo(troll.lastSeenPlayerPos + randPos, 1, 1);
            pathfindCooldown = 2;
        }
        pathfindCooldown -= Time.deltaTime;

        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing()) {
                troll.VoiceAnger();
            }
            // Anger calls come every 15 to 30 seconds. The cooldown starts at zero, so the first
            // call plays on the first update unless audio is busy.
            voiceCooldown = Random.Range(15f, 30f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }
}
