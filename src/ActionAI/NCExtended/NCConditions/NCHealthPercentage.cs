/*
 * Decides whether the agent's health ratio, current health divided by max health, passes a chosen
 * comparison against a blackboard value. The actor is looked up once in OnInit and then read on
 * every check.
 */
namespace ActionAI.NCExtended.NCConditions {

	using Evdarel;
	using NodeCanvas.Framework;
	using ParadoxNotion;
	using ParadoxNotion.Design;
	using UnityEngine;

	/// <summary>
	/// Configured in the editor: with the defaults, a less-than check passes once health falls
	/// below 30% of max.
	/// </summary>
	[Name("Health Percentage")]
	[Category("☼ Evdarel/Conditions")]
	public class NCHealthPercentage : ConditionTask {
		public BBParameter<float> HealthPercentage = 0.3f;

		/// <summary>
		/// Passed to OperationTools.Compare as the tolerance for the comparison.
		/// </summary>
		[SliderField(0f, 0.1f)]
		public float DifferenceThreshold = 0.05f;

		public CompareMethod CheckType;
		private ISkyActorView _skyActor;

		/// <summary>
		/// Searches the agent and its parents, so an ISkyActorView must exist there before OnCheck
		/// runs.
		/// </summary>
		protected override string OnInit() {
			_skyActor = agent.GetComponentInParent<ISkyActorView>();
            return base.OnInit();
		}

		/// <summary>
		/// Editor label, for example "Health &lt; 0.3".
		/// </summary>
		protected override string info => "Health " + OperationTools.GetCompareString(CheckType) + HealthPercentage;

		protected override bool OnCheck() => OperationTools.Compare(_skyActor.CurrentHealth / _skyActor.MaxHealth, HealthPercentage.value, CheckType, DifferenceThreshold);
	}
}
