/*
 * Puts the troll to sleep: entry stops walking and sets the sitting and asleep flags, exit clears
 * both, and each is followed by a one-second wait. While asleep it groans at random 10–20 s
 * intervals when the player is within 100 units and no other vocal sound is playing.
 */
using UnityEngine;
using System.Collections;

/* TrollState_Sleep
 * 
 * At this point, Troll is sleeping.
 * 
 */
/// <summary>
/// At this point, Troll is sleeping.
/// </summary>
public class TrollState_Sleep : FSMState {

    CH_TrollAI troll;
    /// <summary>
    /// Starts at 5, so the first groan check comes about 5 s into the first visit.
    /// </summary>
    float voiceCooldown = 5;

    public TrollState_Sleep(FSMMachine fsm) : base(fsm) {
        stateName = "state_Sleep";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        troll.StopWalking();
        troll.IsSitting = true;
        troll.IsAsleep = true;

        yield return new WaitForSeconds(1f);
    }

    protected override void StateUpdate() {
        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100) {
                troll.VoiceGroan();
            }
            voiceCooldown = Random.Range(10f, 20f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.IsSitting = false;
        troll.IsAsleep = false;

        yield return new WaitForSeconds(1f);
    }
}
