using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateIdle : CharacterBaseState
{
    public StateIdle(FSMMachine fsm, Character c) : base(fsm, c)
    {
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        var color = character.GetComponent<Light>();

        // Characters with no Light on the same GameObject are left unchanged.
        if (color != null)
        {
            color.color = Color.magenta;
        }

        // Entry finishes at once.
        yield break;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}
