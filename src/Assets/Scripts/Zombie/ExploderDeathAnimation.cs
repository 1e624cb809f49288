using UnityEngine;

public class ExploderDeathAnimation : StateMachineBehaviour
    {
    ExploderZombie zombie;

    bool isAction;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        zombie = animator.GetComponentInParent<ExploderZombie>();
        // Reset on every entry so the action runs once per pass through this state.
        isAction = false;
        }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        // normalizedTime keeps growing past 1 on looping clips; isAction limits it to one call.
        if (stateInfo.normalizedTime >= 1.0f && zombie != null && isAction == false)
            {
            if (zombie.IS_DEATH) //is dead
                {
                zombie.Die();
                }
            else
                {
                zombie.CheckTowerInRadius();
                }

            isAction = true;
            }
        }
    }
