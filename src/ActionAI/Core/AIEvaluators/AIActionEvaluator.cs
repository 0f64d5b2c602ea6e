/*
 * Shared base for action evaluators. Each evaluator accepts only actions whose ActionType matches
 * its serialized type and keeps its last result in Plan. It also exposes the weight threshold that
 * subclasses use to filter actions.
 */
using ActionAI.Core.AIActions;
using Evdarel;
using UnityEngine;

namespace ActionAI.Core.AIEvaluators
{
	public abstract class AIActionEvaluator : MonoListener, IAIActionEvaluator
	{
		[SerializeField]
		private AIActionType _aiEvaluatorType = AIActionType.Movement;
		[SerializeField]
		private float _weightThreshold = 0.3f;

		public AIActionType AIActionType => _aiEvaluatorType;
		public object Plan { get; protected set; }

		protected float WeightThreshold => _weightThreshold;

		public abstract void AddAction(IAIAction action);
		public abstract object Evaluate();

		/// <summary>
		/// A mismatched action is logged and false is returned, so AddAction implementations return
		/// early and ignore it.
		/// </summary>
		protected bool CheckAction(IAIAction action)
		{
			if (action.ActionType == AIActionType)
				return true;

			Debug.LogError("Action type doesn't match evaluator type. Action will be ignored.", null);

			return false;
		}
	}
}
