/*
 * Attack state: each update the wolf looks at a point 2 units above the player. While the player
 * is huntable, it either steers directly at the player or paths toward them. The kill check runs
 * whether or not the player is huntable.
 */
using UnityEngine;
using System.Collections;

public class WolfAttack : FSMState
{
    private Wolf wolf;

    private float lastPathfind;


    public WolfAttack(FSMMachine fsm, Wolf wolf)
        : base(fsm)
    {
        this.wolf = wolf;
        this.stateName = "Attack";
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        wolf.StopWalking();
        yield break;
    }

    protected override void StateUpdate()
    {
        Vector3 target = wolf.PlayerCharacter.transform.position;

        Vector3 playerDir;
        Vector3 toPlayerDir = Vector3.ProjectOnPlane((target - this.wolf.transform.position), Vector3.up);
        playerDir = toPlayerDir.normalized;


        wolf.SetLookAtTarget(target + Vector3.up * 2.0f);

        if (wolf.playerIsHuntable.IsTrue)
        {


            if (wolf.playerChargable.IsTrue)
            {
                // When the player is chargeable, the wolf charges only if it already faces within
                // about 41 degrees of the player (dot above 0.75). Otherwise it turns slowly at
                // reduced input. When the player is not chargeable, it re-paths at most once a
                // second.
                if (Vector3.Dot(playerDir, wolf.transform.forward) > 0.75f)
                {
                    wolf.SetMovement(playerDir, 1.0f, 0.0f);
                }
                else
                {
                    wolf.SetMovement(playerDir * 0.3f, 0.0f, 0.3f);
                }
            }
            else
            {
                if (Time.time > lastPathfind + 1.0f)
                {

                    wolf.MoveTo(target, 1.0f, 0.0f);
                    lastPathfind = Time.time;

                    wolf.SprintWeight = 0.3f;
                    wolf.SneakWeight = 0.0f;
                    wolf.InputWeight = 1.0f;
                }
            }
        }
        // Distance is measured flat from the head bone, so height differences are ignored. Within
        // 2 units, and when the player is not occupied by something like the code lock, the player
        // is sent Die with 5, death audio plays, and the achievement unlocks.
        float distToPlayerHead = Vector3.ProjectOnPlane(target - wolf.lookIK.solver.head.transform.position, Vector3.up).magnitude;
        if (distToPlayerHead < 2.0f && !GameManager.Instance.PlayerOccupied)
        {

            wolf.PlayerCharacter.SendMessage("Die", 5.0f);

            UnfabricManager.PlayEvent("DeathFromWolf");
            UnfabricManager.PlayEvent("DeathMusic");

            AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_WOLF);
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        wolf.StopWalking();
        yield break;
    }
}
