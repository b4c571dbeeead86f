using UnityEngine;
using System.Collections;

/* TrollState_LoiterSit
 * 
 * Troll was in the state of @LoiterWander and looks like it wants to rest for a little bit
 * 
 */

/// <summary>
/// Troll was in the state of @LoiterWander and looks like it wants to rest for a little bit
/// </summary>
public class TrollState_LoiterSit : FSMState {

	CH_TrollAI troll;
    float voiceCooldown = 5;

    public TrollState_LoiterSit(FSMMachine fsm) : base(fsm) {
        stateName = "state_LoiterSit";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        // The 6 second yields on entry and exit presumably leave time for the sit down and stand
        // up, while IsSitting is what drives them.
        troll.IsSitting = true;
        yield return new WaitForSeconds(6);
    }

    protected override void StateUpdate() {
        if (voiceCooldown <= 0) {
            // Groans only when the player is within 100 units and no other vocal audio is playing.
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100) {
                troll.VoiceGroan();
            }
            // Rerolled even when the groan is skipped. The first groan can come after 5 seconds.
            voiceCooldown = Random.Range(10f, 20f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.IsSitting = false;
        yield return new WaitForSeconds(6.5f);
    }
}
