/*
 * Idle state with no behaviour of its own; it only sets its name.
 */
using UnityEngine;

public class WolfIdle : FSMState
{

    public WolfIdle(FSMMachine fsm, Wolf wolf)
        : base(fsm)
    {
        this.stateName = "Idle";
    }

}
