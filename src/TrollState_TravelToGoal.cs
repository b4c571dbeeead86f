using UnityEngine;
using System.Collections;

/* TrollState_TravelToGoal
 * 
 * At this point, Troll is in it's normal state.
 * Pathfind to a close position at random
 * Use normal movement animations for Troll
 * 
 */

/// <summary>
/// At this point, Troll is in it's normal state.
/// 
/// Pathfind to a close position at random
/// Use normal movement animations for Troll
/// </summary>
public class TrollState_TravelToGoal : FSMState {

	CH_TrollAI troll;
    float voiceCooldown = 5;

    public TrollState_TravelToGoal(FSMMachine fsm) : base(fsm) {
        stateName = "state_TravelToGoal";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        // Sets one path on entry with no repathing, so a goal that moves later is not followed.
        troll.MoveTo(troll.travelGoal.transform.position, 1);
        yield break;
    }

    protected override void StateUpdate() {
        if (voiceCooldown <= 0) {
            // Unlike the other loiter states, this groan has no player distance limit.
            if (!troll.CheckAudioVocalizing()) {
                troll.VoiceGroan();
            }
            voiceCooldown = Random.Range(10f, 30f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }
}
