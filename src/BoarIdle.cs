/*
 * Sleeping state: each frame it turns off lock-on and head-look, and it sets hasBeenWoken when the
 * player comes within aggresiveRange, which BoarFSM uses to move to defending.
 */
using System.Collections;
using UnityEngine;

public class BoarIdle : FSMState
{
    private readonly Boar boar;
    public bool hasBeenWoken;

    public BoarIdle(FSMMachine fsm, Boar boar) : base(fsm)
    {
        stateName = "Idle";
        this.boar = boar;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        hasBeenWoken = false;
        yield break;
    }

    protected override void StateUpdate()
    {
        boar.Movement.behaviourOptions.lockOn = false;

        boar.LookAtIk.solver.IKPositionWeight = 0;

        float distToPlayer = (boar.transform.position - boar.PlayerCharacter.transform.position).magnitude;
        hasBeenWoken = distToPlayer < boar.aggresiveRange;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        // This exit coroutine finishes only after Emerge's 1.5 second head-look fade-in.
        yield return boar.StartCoroutine(boar.Emerge());
    }
}
