/*
 * Moves this character toward the player while a water zone trigger reports it is occupied and no
 * attack is running. It re-plans at most every 2 seconds, following the player's transform when a
 * raycast sees the player and heading for the player's position otherwise. Each frame it also
 * raises its first child higher the closer the player is, and it triggers an attack animation when
 * the player comes within 4.6 units.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Events;

public class Nokken : Character
{
    public float WaterLevel;
    public MultiTrigger waterzone;
    public LayerMask SearchLayer;
    public float AscendHeight = 1.3f;
    public float Detectionrange = 30f;
    private float peekdiff;

    private bool moveCD;
    private bool attacking;

    private LookAtIK lookAtIk;

    private Transform mTransform;
    private Vector3 mLocalOrigin;
    private Animator Animator;
    
    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        Animator = GetComponentInChildren<Animator>();
        lookAtIk = GetComponentInChildren<LookAtIK>();
        mTransform = transform.GetChild(0);
        mLocalOrigin = mTransform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        //Check if player is close
        float distance = Vector3.Distance(transform.position, PlayerCharacter.transform.position);
        // Attack ignores calls while an attack runs, so this fires at most once per 5-second
        // attack window.
        if (distance < 4.6)
        {
            Attack();
        }
        
        // Full rise at 10 units or closer and none at 10+Detectionrange. With the default 30, a
        // player 25 units away gives 0.5, so the child sits 0.65 above its start.
        float AscendMult = Mathf.Clamp01(1f - ((distance - 10) / Detectionrange));
        peekdiff = AscendMult * AscendHeight;
        mTransform.localPosition = mLocalOrigin + Vector3.up * peekdiff;

        //Make sure you are in water area and not attacking
        if (waterzone.Occupied && !attacking)
        {
            if (!moveCD)
            {
                StartCoroutine(MoveCoolDown(2f));
                bool PlayerSeeMe = false;
                Vector3 ShootFrom = transform.position + Vector3.up;
                Vector3 ShootTo = PlayerCharacter.transform.position + Vector3.up;
                //Has LOS check
                RaycastHit hitinfo;
                // The ray starts one unit above this object and aims at one unit above the player,
                // reaching 10 units past the player; only the first hit on SearchLayer counts.
                if (Physics.Raycast(new Ray(ShootFrom, (ShootTo - ShootFrom).normalized), out hitinfo,
                    distance + 10f, SearchLayer))
                {
                    PlayerSeeMe = hitinfo.collider.gameObject.tag == "Player";
                    Debug.Log("Hit: " + hitinfo.collider.gameObject.name);
                }

                if (PlayerSeeMe)
                {
                    GoToTransform(PlayerCharacter.transform);
                }
                else
                {
                    MoveTo(PlayerCharacter.transform.position);
                }

                Debug.DrawLine(ShootFrom, ShootTo, PlayerSeeMe?Color.green:Color.red ,2f);
            }
        }
        else
        {
            // Runs on every frame spent outside the zone or during an attack.
            StopWalking();
        }


    }

    public void Attack()
    {
        if (attacking)
        {
            return;
        }
        StartCoroutine(AttackRoutine(5f));
    }

    private IEnumerator AttackRoutine(float t)
    {
        attacking = true;
        Animator.SetTrigger("Attack");
        yield return new WaitForSeconds(t);
        attacking = false;
    }

    private IEnumerator MoveCoolDown(float t)
    {
        moveCD = true;
        yield return new WaitForSeconds(t);
        moveCD = false;
    }
}
