/*
 * On entering the state, calls ApplyJumpDamage on the parent MinkWhaleController, either at once
 * or after a TimeToDamage delay run as a coroutine on that controller.
 */
using Evdarel.Utilities;
using UnityEngine;

public class MechanimRadiusDamage : StateMachineBehaviour
{
	private bool _done;

	[Range(0f, 4f)]
	public float TimeToDamage;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		MinkWhaleController componentInParent = animator.GetComponentInParent<MinkWhaleController>();
		// A zero or negative delay skips the coroutine.
		if (TimeToDamage <= 0f)
		{
			componentInParent.ApplyJumpDamage();
		}
		else
		{
			componentInParent.StartCoroutine(CoroutineUtils.ExecuteDelayed(componentInParent.ApplyJumpDamage, TimeToDamage));
		}
	}
}
