using UnityEngine;

/// <summary>
/// Announces to listeners, with this state's identifier, each time its animator state is entered.
/// </summary>
public class AnimStateHelper : StateMachineBehaviour
{
    public delegate void AnimStartedAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, string identifier);
    public static event AnimStartedAction OnAnimStarted;

    public string identifier;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimStarted != null)
        {
            OnAnimStarted(animator, stateInfo, layerIndex, identifier);
        }
    }
}
