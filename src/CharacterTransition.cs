/// <summary>
/// An FSMTransition that also holds the Character it belongs to, set when it is constructed.
/// </summary>
public class CharacterTransition : FSMTransition
{
	public Character Character;
	public CharacterTransition (FSMMachine fsm, FSMState transitionFrom, FSMState transitionTo, bool skipEnding, Character c) : base(fsm, transitionFrom, transitionTo, skipEnding)
	{
		Character = c;
	}
}
