/*
 * Chase-and-kill state for the boar: on entry it screams and locks on, then each frame it steers
 * at the player, keeps a screech sound going and kills the player once they stand near a point in
 * front of it. BoarFSM reads the public safeAgain and killedPlayer fields to decide when to fall
 * back to defending.
 */
using System.Collections;
using UnityEngine;

public class BoarAttack : FSMState
{
    private Boar boar;

    public bool safeAgain;
    public bool killedPlayer;
    private float pathCooldown;

    public BoarAttack(FSMMachine fsm, Boar boar) : base(fsm)
    {
        stateName = "Attack";
        this.boar = boar;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        safeAgain = false;
        UnfabricManager.PlayEvent("BoarScream", boar.gameObject);
        boar.Movement.behaviourOptions.lockOn = true;
        yield break;
    }

    protected override void StateUpdate()
    {
        float distToPlayer;
        {
            Vector3 dirToPlayer = boar.transform.position - boar.PlayerCharacter.transform.position;
            distToPlayer = dirToPlayer.magnitude;
        }
        float distOfClosestPointToPlayer;
        {
            Vector3 dirToPlayer = boar.bestGuardPoint.position - boar.PlayerCharacter.transform.position;
            distOfClosestPointToPlayer = dirToPlayer.magnitude;
        }
        // With the default ranges this needs the boar more than 10.5 units from the player, the
        // player more than 28 units from the nearest guard or home point, and playerInsideMyHouse
        // false for more than 5 seconds; safeAgain is only cleared again on entry.
        if (distToPlayer > boar.attackRange * 1.5f && distOfClosestPointToPlayer >  boar.aggresiveRange * 2 && boar.playerInsideMyHouse.TimeSinceTrue > 5)
        {
            safeAgain = true;
        }

        if (!UnfabricManager.IsEventActive("BoarScreech", boar.gameObject) && !UnfabricManager.IsEventActive("BoarScream", boar.gameObject) && !killedPlayer)
        {
            UnfabricManager.PlayEvent("BoarScreech", boar.gameObject);
        }

        // Direct steering is used when the player is chargeable; otherwise a path to one unit
        // ahead of the player is requested at most once per second.
        pathCooldown -= Time.deltaTime;
        if (!killedPlayer)
        {
            if (boar.playerChargable.IsTrue)
            {
                boar.SetMovement((boar.PlayerCharacter.transform.position - boar.transform.position).normalized, 1, 0);
            }
            else
            {
                if (pathCooldown <= 0)
                {
                    boar.MoveTo(boar.PlayerCharacter.transform.position + boar.PlayerCharacter.transform.forward, 1, 1);
                    pathCooldown = 1;
                }
            }
        }

        // The kill zone is a point killDistInFront units ahead of the boar, measured on the
        // horizontal plane only, e.g. with the default 3 the player must be within 1.5 units of a
        // point 3 units ahead.
        Vector3 killPos = boar.transform.position + (boar.transform.forward * boar.killDistInFront);
        float distFromKill = Vector3.ProjectOnPlane(killPos - boar.PlayerCharacter.transform.position, Vector3.up).magnitude;
        if (!killedPlayer && distFromKill < 1.5f && !GameManager.Instance.PlayerOccupied)
        {
            // Entry does not clear killedPlayer; while it is set, the attack-to-defend transition
            // stays closed and chasing and screeching stop.
            killedPlayer = true;
            boar.PlayerCharacter.SendMessage("Die", 5f);

            UnfabricManager.PlayEvent("DeathFromBoar", null);
            UnfabricManager.PlayEvent("DeathMusic", null);
            AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_BOAR);
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        // shake the camera so you can feel the boar wandering away
        CameraShake.AddImpactShake(2f, 10f, boar.transform.position);
        yield break;
    }
}
