using UnityEngine;

/* TrollState_LoiterStand
 * 
 * Troll was in the state of @LoiterWander and looks like it wants to rest for a little bit
 * This state is clioselkiey loosley connected to @SearchForPlayer and has it's own corresponding underground Idle-Backing anmiations
 * 
 */

/// <summary>
/// Troll was in the state of @LoiterWander and looks like it wants to rest for a little bit
/// 
/// This state is clioselkiey loosley connected to @SearchForPlayer and has it's own corresponding underground Idle-Backing anmiations
/// </summary>
public class TrollState_LoiterStand : FSMState {

	CH_TrollAI troll;
    /// <summary>
    /// The first groan chance comes 5 seconds in, then every 10 to 20 seconds. The state has no
    /// enter or exit work, so the cooldown carries over between entries into this state.
    /// </summary>
    float voiceCooldown = 5;

    public TrollState_LoiterStand(FSMMachine fsm) : base(fsm) {
        stateName = "state_LoiterStand";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override void StateUpdate() {
        if (voiceCooldown <= 0) {
            // Groans are limited to players within 100 units and skipped while the troll is
            // already vocalising.
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100) {
                troll.VoiceGroan();
            }
            voiceCooldown = Random.Range(10f, 20f);
        }
        voiceCooldown -= Time.deltaTime;
    }
}
