/*
 * On state entry, sets AttackType to 0 and resets each listed trigger so that no pending one fires
 * a later transition.
 */
using UnityEngine;

public class ResetMechanimTriggers : StateMachineBehaviour
{
	public string[] Triggers;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger("AttackType", 0);
		for (int i = 0; i < Triggers.Length; i++)
		{
			animator.ResetTrigger(Triggers[i]);
		}
	}
}
