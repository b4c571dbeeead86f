using UnityEngine;
using System.Collections;

/* TrollState_LoiterWander
 * 
 * At this point, Troll is in it's normal state.
 * Pathfind to a close position at random
 * 
 */

/// <summary>
/// At this point, Troll is in it's normal state.
/// 
/// Pathfind to a close position at random
/// </summary>
public class TrollState_LoiterWander : FSMState {

	CH_TrollAI troll;
    float pathfindCooldown;
    float voiceCooldown = 5;

    public TrollState_LoiterWander(FSMMachine fsm) : base(fsm) {
        stateName = "state_LoiterWander";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        PathfindToRandomClosePos();
        yield break;
    }

    protected override void StateUpdate() {
        // Picks a new point only after walking has ended, and at most once a second.
        if (pathfindCooldown <= 0 && !troll.IsWalking.IsTrue) {
            PathfindToRandomClosePos();
        }
        pathfindCooldown -= Time.deltaTime;

        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100) {
                troll.VoiceGroan();
            }
            // Rerolled whether or not the groan played, giving a gap of 10 to 30 seconds.
            voiceCooldown = Random.Range(10f, 30f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }

    void PathfindToRandomClosePos() {
        // The wander point below is picked around home.
        Vector3 target = troll.HomePosition;
        
        float wanderRange = troll.wanderRange;
        // The offset is a square of side 2 × wanderRange centred on home. With a range of 4, x
        // and z each fall within ±4.
        Vector3 randPos = target + new Vector3(Random.Range(-wanderRange, wanderRange), 0, Random.Range(-wanderRange, wanderRange));
        RaycastHit hit;
        // Casts from 5 above the point down 10 units, which covers ground within 5 units up or
        // down. If nothing walkable is hit, the unsnapped point is used as is.
        if (Physics.Raycast(randPos + Vector3.up * 5, Vector3.down, out hit, 10, LayersAndTags.AllWalkableLayers_Mask)) {
            randPos = hit.point;
        }

        target = randPos;

        troll.MoveTo(target, 1);
        pathfindCooldown = 1;
    }
}
