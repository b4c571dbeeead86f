using UnityEngine;
using System.Collections;

/* TrollState_Investigate
 * 
 * At this point, Troll has: 
 * 
 * Detected the player
 * Detected the player did something, like knocking over an item, or standing close
 * Detected the player for a little bit 
 * 
 * Investigate the area where he believes the player is
 * 
 */

/// <summary>
/// At this point, Troll has: 
/// 
/// Detected the player
/// Detected the player did something, like knocking over an item, or standing close
/// Detected the player for a little bit 
/// 
/// Investigate the area where he believes the player is 
/// </summary>
public class TrollState_Investigate : FSMState {
	
	CH_TrollAI troll;
    float pathfindCooldown;

    public TrollState_Investigate(FSMMachine fsm) : base(fsm) {
        stateName = "state_Investigate";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        // Paths once on entry, so the troll moves even if detection is already off.
        troll.MoveTo(troll.lastSeenPlayerPos, 1);
        yield break;
    }

    protected override void StateUpdate() {
        // Follows updates to the last seen position only while level 1 detection holds, at most
        // once a second. Otherwise the troll finishes its current path.
        if (troll.detectionLevel1.IsTrue && pathfindCooldown <= 0) {
            troll.MoveTo(troll.lastSeenPlayerPos, 1);
            pathfindCooldown = 1;
        }
        pathfindCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }
}
