/*
 * Blends several weighted actions into one plan. AddAction sums their weights, and Evaluate drops
 * actions whose share falls below the threshold. It normalises the rest and runs them in
 * descending weight order, each action receiving the plan built so far. Followers run only if the
 * top action is blendable, and then only the blendable ones. All state is cleared after each
 * Evaluate.
 */
using System;
using System.Collections.Generic;
using ActionAI.Core.AIActions;

namespace ActionAI.Core.AIEvaluators
{
	public class AIBlendActionEvaluator : AIActionEvaluator
	{
		private readonly List<IAIAction> _actions = new List<IAIAction>();

		protected List<IAIAction> Actions => _actions;
		protected float SumWeight { get; set; }

		public override void AddAction(IAIAction action)
		{
			if (!CheckAction(action))
				return;

			_actions.Add(action);
			SumWeight += action.Weight;
		}

		public override object Evaluate()
		{
			if (_actions.Count <= 0)
				return null;

			Plan = null;

			var threshold = 0f;
			var lastIndex = _actions.Count;
			for (var i = lastIndex - 1; i >= 0; i--)
			{
				// Example with threshold 0.3: weights 3, 1 and 0.5 sum to 4.5, giving shares of
				// about 0.67, 0.22 and 0.11. Only the weight 3 action stays, SumWeight becomes 3,
				// and it runs with weight 1.
				if (_actions[i].Weight / SumWeight < WeightThreshold)
				{
					threshold += _actions[i].Weight;
					_actions.RemoveAt(i);
				}
			}

			if (_actions.Count <= 0)
			{
				SumWeight = 0f;
				return null;
			}

			SumWeight -= threshold;

			// Descending sort, so index 0 holds the highest remaining weight.
			_actions.Sort((a, b) => Math.Sign(b.Weight - a.Weight));

			_actions[0].Weight /= SumWeight;
			Plan = _actions[0].Run(Plan);

			if (_actions[0].Blendable)
			{
				int actionsCount = _actions.Count;
				for (int i = 1; i < actionsCount; i++)
				{
					var action = _actions[i];

					if (!action.Blendable)
						continue;

					float weight = action.Weight / SumWeight;
					action.Weight = weight;

					Plan = action.Run(Plan);
				}
			}

			_actions.Clear();
			SumWeight = 0f;

			return Plan;
		}
	}
}
