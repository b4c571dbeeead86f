/*
 * Idle state for a character that tints the character's Light magenta on entry, if it has one, and
 * does nothing on exit.
 */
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
        var light = character.GetComponent<Light>();

        if (light != null)
        {
            light.color = Color.magenta;
        }

        // The coroutine ends on its first step without yielding a value.
        yield break;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}
