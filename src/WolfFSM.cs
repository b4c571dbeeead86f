/* WolfFSM
 * 
 * Creates the FSM instance for the Wolf AI.
 * 
 */

/// <summary>
/// Creates the FSM instance for the Wolf AI.
/// </summary>
public class WolfFSM {

    /// <summary>
    /// Reuses an existing FSMMachine or adds one, builds the four states and wires their
    /// transitions; Wolf.Awake then starts it.
    /// </summary>
    public static FSMMachine CreateWolfMachine(Wolf wolf) {

        FSMMachine newFSM = wolf.GetComponent<FSMMachine>();
        if (newFSM == null) newFSM = wolf.gameObject.AddComponent<FSMMachine>();

        //Wait
        WolfWait wait = new WolfWait(newFSM, wolf);
        //Stalk
        WolfStalk stalk = new WolfStalk(newFSM, wolf);
        //Flee
        WolfFlee flee = new WolfFlee(newFSM, wolf);
        //Attack
        WolfAttack attack = new WolfAttack(newFSM, wolf);

		// Stalk and attack share the Hunting group, so the transitions below that use attackGroup
		// as their source cover both states.
		FSMStateGroup attackGroup = new FSMStateGroup(newFSM, "Hunting");
        stalk.SetParentGroup(attackGroup);
        attack.SetParentGroup(attackGroup);

        //Connnect the stateGroup to make sure it enters and exists neatly
        CharacterTransition stalkToAttack = new CharacterTransition(newFSM, stalk, attack, false, wolf);
        stalkToAttack.SetDelegates(null, () => { return stalk.attack; });

        CharacterTransition fleeToAttackGroup = new CharacterTransition(newFSM, flee, stalk, false, wolf);
        // Fleeing ends once OnFire drops, at a meter of 0.4 or below, and returns straight to
        // stalking.
        fleeToAttackGroup.SetDelegates(null, () => { return !wolf.OnFire.IsTrue; });

        CharacterTransition waitToAttackGroup = new CharacterTransition(newFSM, wait, stalk, false, wolf);
        // Entering the hunt needs over 1 s of huntability and leaving it needs over 2 s without
        // it, so brief flickers of the flag don't bounce the wolf between waiting and stalking.
        waitToAttackGroup.SetDelegates(null, () => { return wolf.playerIsHuntable.TimeTrueFor > 1; });

		CharacterTransition groupToWait = new CharacterTransition(newFSM, attackGroup, wait, false, wolf);
		groupToWait.SetDelegates(null, () => { return wolf.playerIsHuntable.TimeSinceTrue > 2; });
		
		CharacterTransition groupToFlee = new CharacterTransition(newFSM, attackGroup, flee, false, wolf);
        groupToFlee.SetDelegates(null, () => { return wolf.OnFire.IsTrue; });

		CharacterTransition waitToFlee = new CharacterTransition(newFSM, wait, flee, false, wolf);
        // Burning interrupts waiting too, not only the hunt.
        waitToFlee.SetDelegates(null, () => { return wolf.OnFire.IsTrue; });
        return newFSM;
    }
}
