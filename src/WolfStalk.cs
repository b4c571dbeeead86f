/*
 * Stalk state. Each update the wolf watches the player, picks a search point, re-paths to it at
 * most once a second while the player is huntable, sets its sprint and sneak weights from
 * distance, and rebuilds the public attack flag. Out of range, it heads toward the player, pushed
 * aside from its brother if it has one, and remembers the approach direction and which way to
 * circle. In range, it orbits the player on that side and spirals inward.
 */
using UnityEngine;
using System.Collections;

public class WolfStalk : FSMState
{
    private Wolf wolf;

    private Vector3 approachDir = Vector3.right;
    private float lastPathfind;
    private bool clockwise;
    private Pathfinding.NNConstraint pathNNConstraint;
    public bool attack;
    private AIFlag inRange = new AIFlag();

    public WolfStalk(FSMMachine fsm, Wolf wolf)
        : base(fsm)
    {
        this.wolf = wolf;
        this.stateName = "Stalk";

        this.pathNNConstraint = new Pathfinding.NNConstraint();
        this.pathNNConstraint.constrainWalkability = true;
        this.pathNNConstraint.walkable = true;


    }

    protected override IEnumerator EnterStateCoroutine()
    {
        attack = false;
        this.inRange.IsTrue = false;
        wolf.StopWalking();
        return base.EnterStateCoroutine();
    }

    protected override void StateUpdate()
    {
        Vector3 playerPos = wolf.PlayerCharacter.transform.position;

        Vector3 playerDir;
        Vector3 toPlayerDir = Vector3.ProjectOnPlane(playerPos - this.wolf.transform.position, Vector3.up);
        playerDir = toPlayerDir.normalized;

        float distToPlayer = (playerPos - this.wolf.transform.position).magnitude;


        wolf.SetLookAtTarget(playerPos + Vector3.up * 2.0f);

        float attackDist = 12f;
        if (wolf.brother != null)
        {
            // With a brother, the wolf stays at least as far out as the brother's distance minus
            // 3. A brother 20 units from the player makes attackDist 17.
            attackDist = Mathf.Max(attackDist, (wolf.brother.transform.position - playerPos).magnitude - 3f);
        }

        inRange.IsTrue = (distToPlayer < attackDist + 3.0f);

        Vector3 searchTarget = playerPos;
        if (inRange.IsTrue)
        {
            attackDist = Mathf.Min(distToPlayer, attackDist);
            // The orbit radius starts at attackDist, drops by 0.2 per unit of TimeTrueFor, and is
            // clamped to 5..10. The angle grows as TimeTrueFor*(10+TimeTrueFor): 2 gives 24
            // degrees and 5 gives 75, so the circling speeds up.
            var offset = approachDir * Mathf.Clamp((attackDist - this.inRange.TimeTrueFor * 0.2f), 5f, 10f);

            var rot = Quaternion.AngleAxis(this.inRange.TimeTrueFor * (10f + this.inRange.TimeTrueFor) * (clockwise ? 1f : -1f), Vector3.up);

            searchTarget = playerPos - rot * offset;
        }
        else
        {
            approachDir = playerDir;

            if (wolf.brother != null)
            {
                var toBro = Vector3.ProjectOnPlane(wolf.brother.transform.position - this.wolf.transform.position, Vector3.up);
                var broDir = toBro.normalized;
                searchTarget = searchTarget - Vector3.ProjectOnPlane(broDir, playerDir).normalized * 2f;
                searchTarget -= playerDir * attackDist * 0.5f;


                var cross = Vector3.Cross(Vector3.up, playerDir);

                var crossDir = cross.normalized;

                // The circling side depends on which side of the wolf-to-player line the brother
                // lies.
                clockwise = Vector3.Dot(broDir, crossDir) > 0;
            }
            else
            {
                clockwise = Vector3.Dot(wolf.transform.right, approachDir) > 0;
            }


        }


        if (Time.time > this.lastPathfind + 1.0f && wolf.playerIsHuntable.IsTrue)
        {
            // If no walkable node is found near the search point, the wolf falls back to pathing
            // straight at the player.
            var nn = AstarPath.active.GetNearest(searchTarget, this.pathNNConstraint);

            if (nn.node != null)
            {
                this.wolf.MoveTo(searchTarget, 1.0f, 0.0f);
            }
            else
            {
                this.wolf.MoveTo(playerPos, 1.0f, 0.0f);
            }


            this.lastPathfind = Time.time;
        }
        // Sprint weight is 0 within 25 units and reaches its 0.2 cap at 27. Sneak weight is 1
        // within 7 units, 0.5 at 12, and 0 from 17. A sprinting, chargeable player overrides
        // sprint to full.
        wolf.SprintWeight = Mathf.Clamp((distToPlayer - 25.0f) * 0.1f, 0.0f, 0.2f);
        if(wolf.playerChargable.IsTrue && wolf.PlayerCharacter.Movement.outputInfo.sprintAmount > 0.2f) {
            wolf.SprintWeight = 1.0f;
        }
        wolf.SneakWeight = 1.0f - Mathf.Clamp01((distToPlayer - 7.0f) * 0.1f);
        wolf.InputWeight = 1.0f;


        float distToPlayerHead = Vector3.ProjectOnPlane(playerPos - wolf.lookIK.solver.head.transform.position, Vector3.up).magnitude;
        // The attack flag is rebuilt from scratch on every update. It is true within 4 flat units
        // of the head. For a chargeable player it is also true within 7 units, or within 10 when
        // the player faces away from the wolf (dot above 0.7).
        this.attack = false;
        if (distToPlayerHead < 4.0f)
        {
            this.attack = true;
        }
        if (wolf.playerChargable.IsTrue)
        {
            if (distToPlayerHead < 7.0f)
            {
                this.attack = true;
            }
            if (distToPlayerHead < 10.0f && Vector3.Dot(playerDir, wolf.PlayerCharacter.transform.forward) > 0.7f)
            {
                this.attack = true;
            }
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        wolf.StopWalking();
        return base.ExitStateCoroutine();
    }
}
