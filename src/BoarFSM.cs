/*
 * Wires the boar's three states into an FSMMachine on the boar, reusing an existing machine
 * component or adding one: idle wakes into defending, defending escalates to attack, and attack
 * falls back to defending. Each transition's condition is a delegate that reads public flags on
 * the states and the boar.
 */
using UnityEngine;

public class BoarFSM
{
    public BoarFSM()
    {
    }

    public static FSMMachine CreateBoarMachine(Boar boar)
    {
        FSMMachine fsm = boar.GetComponent<FSMMachine>();
        if (fsm == null) fsm = boar.gameObject.AddComponent<FSMMachine>();

        BoarIdle sleep = new BoarIdle(fsm, boar);
        BoarStateDefending defend = new BoarStateDefending(fsm, boar);
        BoarAttack attack = new BoarAttack(fsm, boar);

        // sleep -> defend
        CharacterTransition sleepToDefend = new CharacterTransition(fsm, sleep, defend, false, boar);
        sleepToDefend.SetDelegates
        (
            null,
            delegate { return sleep.hasBeenWoken; }
        );

        // defend -> attack
        CharacterTransition defendToAttack = new CharacterTransition(fsm, defend, attack, false, boar);
        defendToAttack.SetDelegates
        (
            null,
            delegate
            {
                return defend.attack && (GlobalVariables.Instance.GetValue("PlayerInSafeZone") <= 0 );
            }
        );

        // attack -> defend
        CharacterTransition attackToDefend = new CharacterTransition(fsm, attack, defend, false, boar);
        attackToDefend.SetDelegates
        (
            null,
            delegate
            {
                // Attack ends only while the player is alive, and then only once they are far
                // enough away, in a safe zone, or no longer huntable for more than a second.
                return !attack.killedPlayer && (attack.safeAgain || GlobalVariables.Instance.GetValue("PlayerInSafeZone") > 0 || boar.playerIsHuntable.TimeSinceTrue > 1);
            }
        );

        return fsm;
    }
}
