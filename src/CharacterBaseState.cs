/*
 * Base class for states that act on a Character, which it stores for subclasses.
 */
using UnityEngine;

public class CharacterBaseState : FSMState
{
    protected Character character;
    public CharacterBaseState(FSMMachine fsm, Character c) : base(fsm)
    {
        character = c;
    }
}
