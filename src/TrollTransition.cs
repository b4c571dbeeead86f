/* TrollTransition
 * 
 * Provides a reference for the Troll script so that the transition can
 * speak to Troll's knowledge
 * 
 */

/// <summary>
/// Provides a reference for the Troll script so that the transition can
/// speak to Troll's knowledge
/// </summary>
public class TrollTransition : FSMTransition {

    public CH_TrollAI troll;
    /// <summary>
    /// Per transition scratch value that the troll's conditions can use. It is not set in this
    /// constructor.
    /// </summary>
    public float trollFloat;

    public TrollTransition(FSMMachine fsm, FSMState transitionFrom, FSMState transitionTo, bool skipEnding, CH_TrollAI troll) : base(fsm, transitionFrom, transitionTo, skipEnding) {
        this.troll = troll;
    }
}
