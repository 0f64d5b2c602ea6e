/*
 * Keeps only the heaviest action added since the last Evaluate, with ties going to the later one.
 * Evaluate runs it alone at weight 1, starting from an empty plan, then resets for the next round.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Core.AIEvaluators
{
	public class AISingleActionEvaluator : AIActionEvaluator
	{
		private IAIAction _action;

		protected float MaxWeight { get; set; }

		public override void AddAction(IAIAction action)
		{
			if (!CheckAction(action))
				return;

			if (action.Weight >= MaxWeight)
			{
				_action = action;
				MaxWeight = action.Weight;
			}
		}

		public override object Evaluate()
		{
			if (_action == null)
				return null;

			_action.Weight = 1f;
			Plan = _action.Run(null);
			MaxWeight = 0f;
			_action = null;

			return Plan;
		}
	}
}
