/*
 * Passes when a blackboard Transform is null. Unity's equality overload makes destroyed objects
 * count as null too.
 */
namespace Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions {
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	using UnityEngine;

	[Name("Null")]
	[Category("☼ Evdarel/Conditions")]
	public class NCNull : ConditionTask {
		[BlackboardOnly]
		public BBParameter<Transform> Target;
		
		/// <summary>
		/// Appends the parameter's text to the default label so the variable shows in the editor.
		/// </summary>
		protected override string info => base.info + " " + Target;

		protected override bool OnCheck() => Target.value == null;
	}
}
