/*
 * Attaches to an attack state in an Animator: on entering it finds the Zombie above the animator,
 * and on leaving it calls that zombie's OnAttackAnimationFinished.
 */
using UnityEngine;

public class ZombieAttackAnimation : StateMachineBehaviour
{
    private Zombie zombie;

    public override void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
    {
        base.OnStateEnter(animator , stateInfo , layerIndex);

        zombie = animator.GetComponentInParent<Zombie>();
    }

    public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
    {
        if ( zombie != null )
        {
            zombie.OnAttackAnimationFinished();
        }
    }
}
