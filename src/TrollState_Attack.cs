/*
 * Entered from chase. On entry it marks the kill, cuts velocity to 30%, sends Die with 5 to the
 * Player, plays death sounds and unlocks an achievement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TrollState_Attack : FSMState
{
    CH_TrollAI troll;

    public TrollState_Attack(FSMMachine fsm)
        : base(fsm)
    {
        stateName = "state_Attack";
        troll = fsm.GetComponent<CH_TrollAI>();
    }
    protected override IEnumerator EnterStateCoroutine()
    {
        troll.playerKilled = true;
        troll.body.velocity *= 0.3f;
        Player player = UnityEngine.Object.FindObjectOfType<Player>();
        player.SendMessage("Die", 5f);

		
        UnfabricManager.PlayEvent("DeathFrom" + troll.trollSoundName, troll.gameObject);
		UnfabricManager.PlayEvent("DeathMusic", troll.gameObject);

        AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_TROLL);
        yield break;
    }
    protected override void StateUpdate()
    {
        // Zero speed stops the troll, and IsSitting drives full sneak input.
        troll.SetMovement(Vector3.forward, 0);
        troll.IsSitting = true;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}
