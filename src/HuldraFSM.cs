using UnityEngine;

public class HuldraFSM
{
    /// <summary>
    /// Builds the Play, Attack, Flee and Hidden states and wires the transitions between them.
    /// </summary>
    public static FSMMachine CreateMachine(Huldra huldra)
    {
        FSMMachine fsm;

        fsm = huldra.GetComponent<FSMMachine>();
        if (fsm == null) fsm = huldra.gameObject.AddComponent<FSMMachine>();

        var play = new HuldraPlay(fsm, huldra);
        var attack = new HuldraAttack(fsm, huldra);
        var hidden = new HuldraHidden(fsm, huldra);
        var flee = new HuldraFlee(fsm, huldra);

        // Ready to attack stops playing
        var playToAttack = new CharacterTransition(fsm, play, attack, false, huldra);
        playToAttack.SetDelegates(null, delegate
        {
            return (play.notFunAnymore && huldra.playerIsHuntable.IsTrue);
        });

        // Being hurt by light flees to a safe zone
        var playToFlee = new CharacterTransition(fsm, play, flee, false, huldra);
        playToFlee.SetDelegates(null,
                                    delegate
                                    {
										// && binds tighter than ||, so immunity only blocks the
										// hurt condition; losing the player for 3 s or the player
										// being in light still sends her fleeing.
										return (huldra.beingHurt.TimeTrueFor >= 0.7f && !huldra.immuneToLight || huldra.playerIsHuntable.TimeSinceTrue > 3f || huldra.playerInLight.IsTrue);
                                    });

        // Being hurt while attacking makes it flee
        var attackToFlee = new CharacterTransition(fsm, attack, flee, false, huldra);
        attackToFlee.SetDelegates(null,
                                    delegate
                                    {
                                        // Never flees once a kill has started, so the death
                                        // sequence is not interrupted.
                                        return (huldra.beingHurt.TimeTrueFor >= 0.7f && !huldra.immuneToLight && !attack.kill);
                                    });

        // The player is in a pose, forget it!
        var attackToPlay = new CharacterTransition(fsm, attack, play, false, huldra);
        attackToPlay.SetDelegates(null, delegate
        {
            return huldra.playerIsHuntable.TimeSinceTrue > 1f && !attack.kill;
        });

        // When it's done fleeing it hides
        var fleeToHidden = new CharacterTransition(fsm, flee, hidden, false, huldra);
        fleeToHidden.SetDelegates(null, delegate
        {
            return (flee.finishedFleeing && !huldra.immuneToLight);
        });

        // When it's done fleeing and immune, it attacks
        var fleeToAttack = new CharacterTransition(fsm, flee, attack, false, huldra);
        fleeToAttack.SetDelegates(null, delegate
        {
            // Immunity gained while fleeing turns her straight back to attack.
            return huldra.immuneToLight;
        });

        // When a new player appears it starts playing again
        var hidenToPlay = new CharacterTransition(fsm, hidden, play, false, huldra);
        hidenToPlay.SetDelegates(null, delegate
        {
            return hidden.readyToAttackAgain;
        });

        return fsm;
    }
}
