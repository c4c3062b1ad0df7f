/*
 * Logs and raises an event when the animator leaves the state carrying this behaviour.
 */
using UnityEngine;
using LansaLix;

public class AbilityAnimationCompleteBehavior : StateMachineBehaviour
{
    public bool IsInitialized = false;
    
    public event System.Action OnAbilityAnimationComplete;
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Log.Info(LogGroups.Animation, "OnStateExit hit on for OnAbilityAnimationComplete");
        // With no subscribers, the exit is only logged.
        OnAbilityAnimationComplete?.Invoke();
    }
}
