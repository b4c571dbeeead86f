using UnityEngine;

public class BoarFSM
{
    public BoarFSM()
    {
    }

    public static FSMMachine CreateBoarMachine(Boar boar)
    {
        // Reuses an existing FSMMachine on the boar rather than adding a second one.
        FSMMachine fsm = boar.GetComponent<FSMMachine>();
        if (fsm == null) fsm = boar.gameObject.AddComponent<FSMMachine>();

        BoarIdle sleep = new BoarIdle(fsm, boar);
        BoarStateDefending defend = new BoarStateDefending(fsm, boar);
        BoarAttack attack = new BoarAttack(fsm, boar);

        // sleep -> defend
        CharacterTransition trans0 = new CharacterTransition(fsm, sleep, defend, false, boar);
        trans0.SetDelegates
        (
            null,
            delegate { return sleep.hasBeenWoken; }
        );

        // defend -> attack
        CharacterTransition trans1 = new CharacterTransition(fsm, defend, attack, false, boar);
        trans1.SetDelegates
        (
            null,
            delegate
            {
                // A safe zone stops an attack from starting even when the defend state asks for
                // one.
                return defend.attack && (GlobalVariables.Instance.GetValue("PlayerInSafeZone") <= 0 );
            }
        );

        // attack -> defend
        CharacterTransition trans2 = new CharacterTransition(fsm, attack, defend, false, boar);
        trans2.SetDelegates
        (
            null,
            delegate
            {
                // A kill keeps the boar in attack; otherwise it backs off once the player escapes,
                // reaches a safe zone, or stops being huntable for over a second.
                return !attack.killedPlayer && (attack.safeAgain || GlobalVariables.Instance.GetValue("PlayerInSafeZone") > 0 || boar.playerIsHuntable.TimeSinceTrue > 1);
            }
        );

        return fsm;
    }
}
