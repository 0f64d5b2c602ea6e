/*
 * Base for AI controllers. Start fetches the action evaluator from the controller's own
 * GameObject. Enabling raises OnStateChanged with true and disabling raises it with false, so
 * listeners can track whether the controller runs.
 */
using System;
using ActionAI.Core.AIEvaluators;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace ActionAI.Core.AIControllers
{
	public abstract class BaseAIController : MonoListener, IAIController
	{
		public event EventHandler<EventArgs<bool>> OnStateChanged;

		protected IAIActionEvaluator Evaluator { get; private set; }

		[UsedImplicitly]
		protected virtual void Start()
		{
			Evaluator = GetComponent<IAIActionEvaluator>();
		}

		protected virtual void OnDisable()
		{
			OnStateChanged?.Invoke(this, new EventArgs<bool>(false));
		}

		protected virtual void OnEnable()
		{
			OnStateChanged?.Invoke(this, new EventArgs<bool>(true));
		}

		public abstract void UpdateAI(float deltaTime);
	}
}
