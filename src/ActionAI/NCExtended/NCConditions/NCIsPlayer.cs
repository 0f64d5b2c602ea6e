/*
 * Passes when the blackboard Transform carries the "Player" tag.
 */
namespace ActionAI.NCExtended.NCConditions {
	using Rewired;
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	using UnityEngine;

	[Name("Is Player")]
	[Category("☼ Evdarel/Conditions")]
	public class NCIsPlayer : ConditionTask {
        public BBParameter<Transform> Target;

		protected override bool OnCheck() {
			// Target must hold a Transform here; an unset value cannot be tag-checked.
			return Target.value.CompareTag("Player");
		}
	}
}
