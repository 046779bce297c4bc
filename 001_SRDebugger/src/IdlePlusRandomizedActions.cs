/*
 * Each time the animator state is entered, sets the ActionIndex parameter to a random integer from
 * 0 up to numActions - 1.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class IdlePlusRandomizedActions : StateMachineBehaviour
{
    private static readonly int ActionIndex = Animator.StringToHash("ActionIndex");
    
    public int numActions;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The integer overload excludes the maximum; with numActions 0 it returns 0.
        animator.SetInteger(ActionIndex, Random.Range(0, numActions));
    }
}
