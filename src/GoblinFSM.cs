public class GoblinFSM
{
    /// <summary>
    /// Idle until the player comes into sight, then flees; a flee run that ends out of sight hides
    /// it, and it leaves hiding once an exit point out of the player's view is found.
    /// </summary>
    public static FSMMachine CreateGoblinMachine(Goblin goblin)
    {
        FSMMachine fsm;

        fsm = goblin.GetComponent<FSMMachine>();
        if (fsm == null) fsm = goblin.gameObject.AddComponent<FSMMachine>();

        var idle = new StateIdle(fsm, goblin);
        var hiding = new StateHiding(fsm, goblin);
        var flee = new StateFlee(fsm, goblin);

        var idleToFlee = new CharacterTransition(fsm, idle, flee, false, goblin);
        idleToFlee.SetDelegates(null, () => goblin.playerChargable.IsTrue);

        var fleeToHiding = new CharacterTransition(fsm, flee, hiding, false, goblin);
        fleeToHiding.SetDelegates(null, () => !flee.Fleeing && !goblin.playerChargable.IsTrue);

        // The flag is left over from the last hiding, so it is cleared on each entry.
        var hidingToIdle = new CharacterTransition(fsm, hiding, idle, false, goblin);
        hidingToIdle.SetDelegates(() => hiding.CanGoOutOfHiding = false, () => hiding.CanGoOutOfHiding);

        return fsm;
    }
}
