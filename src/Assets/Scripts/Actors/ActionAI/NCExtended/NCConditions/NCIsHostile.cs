/*
 * Reports the IsHostile flag of the AISkyActor found on the agent or its parents, which is looked
 * up once during initialisation.
 */
namespace Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions {
	using global::Actors.ActionAI;
	using global::ActionAI.Core.AIAgents;
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;

	[Name("Is Hostile")]
	[Category("☼ Evdarel/Conditions")]
	public class NCIsHostile : ConditionTask {
		private AISkyActor _actor;

		protected override string OnInit() {
			_actor = agent.GetComponentInParent<AISkyActor>();
			return base.OnInit();
        }
		
		protected override bool OnCheck() {
			// Requires an AISkyActor on the agent or a parent; the lookup in OnInit finds nothing
			// otherwise.
			return _actor.IsHostile;
		}
	}
}
