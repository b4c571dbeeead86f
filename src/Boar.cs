/*
 * Drives a boar enemy: Awake builds and starts its state machine through BoarFSM, and the states
 * then read this component's ranges, bestGuardPoint and playerInsideMyHouse flag. Each frame
 * Update places the look-at target on the player and picks bestGuardPoint again as the guard or
 * home point closest to the player, so the point the states defend follows the player around.
 * TriggerStomp and Emerge drive the animator and the head-look weight for the states.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;

public class Boar : Character
{
    private Animator animator;
    private FSMMachine fsm;

    public LookAtIK LookAtIk;

    public Transform lookAtTarget;

    /// <summary>
    /// Home points count as the boar's house: when one of them is nearer the player than every
    /// guard point, playerInsideMyHouse turns true.
    /// </summary>
    public List<Transform> homePoints = new List<Transform>();
    public List<Transform> guardPoints = new List<Transform>();

    public Transform bestGuardPoint { get; private set; }

    public float aggresiveRange = 14;
    public float attackRange = 7;
    public float backToSleepRange = 60;
    public float killDistInFront = 3;

    public AIFlag playerInsideMyHouse = new AIFlag();

    protected override void Awake()
    {
        base.Awake();
        animator = GetComponentInChildren<Animator>();

        // Gives bestGuardPoint a non-null value before the first Update picks a real point.
        bestGuardPoint = transform;

        fsm = BoarFSM.CreateBoarMachine(this);
        fsm.StartMachine();
    }

    protected override void Start()
    {
        base.Start();

        LookAtIk.solver.IKPositionWeight = 0;
        LookAtIk.solver.target = lookAtTarget;
        Movement.behaviourOptions.lockOnTarget = lookAtTarget.gameObject;
    }

    protected override void Update()
    {
        base.Update();

        lookAtTarget.position = PlayerCharacter.transform.position + Vector3.up;

        Vector3 playerPos = PlayerCharacter.transform.position;
        Vector3 dirToPlayer = PlayerCharacter.transform.position - transform.position;
        float distToPlayer = dirToPlayer.magnitude;

        // calculate the guard point that is closest to the player
        Transform targetPoint = null;
        // Guard points are scanned first, and a home point only wins on a strictly smaller squared
        // distance, so a tie keeps the guard point; if both lists are empty, bestGuardPoint
        // becomes null.
        float targetSqrDist = float.PositiveInfinity;
        for (int i = 0; i < guardPoints.Count; ++i)
        {
            float sqrDist = (guardPoints[i].position - playerPos).sqrMagnitude;
            if (sqrDist < targetSqrDist)
            {
                targetSqrDist = sqrDist;
                targetPoint = guardPoints[i];
            }
        }

        // also see if any homepoints are closer to the player than any guard points
        for (int i = 0; i < homePoints.Count; ++i)
        {
            float sqrDist = (homePoints[i].position - playerPos).sqrMagnitude;
            if (sqrDist < targetSqrDist)
            {
                targetSqrDist = sqrDist;
                targetPoint = homePoints[i];
            }
        }

        bestGuardPoint = targetPoint;

        // set closest home point as home
        playerInsideMyHouse.IsTrue = homePoints.Contains(bestGuardPoint);
    }

    public void TriggerStomp()
    {
        animator.SetTrigger("Stomp");
    }

    public IEnumerator Emerge()
    {
        animator.SetTrigger("Emerge");

        float startTime = Time.time;
        float fadeTime = 1.5f;

        // Raises the head-look weight linearly over fadeTime, e.g. 0.75 seconds in gives 0.5; the
        // assignment after the loop sets it to exactly 1, because the loop ends before progress
        // reaches 1.
        while (Time.time < (startTime + fadeTime))
        {
            float progress = (Time.time - startTime) / fadeTime;

            LookAtIk.solver.IKPositionWeight = progress;

            yield return new WaitForEndOfFrame();
        }

        LookAtIk.solver.IKPositionWeight = 1;
    }
}
