/*
 * Base for the avoidance behaviours. Init finds the action assigner and evaluator among parent
 * components, caches the actor's transform and rigidbody, and prepares the shared Avoid action.
 * Subclasses then call Run each tick to fill in that action and assign it, so overrides of Init
 * must call this one first.
 */
using ActionAI.Actions.Movement;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using Evdarel;
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public abstract class CollisionAvoidance : MonoBehaviour, IScriptDecision
	{
		[SerializeField]
		private Avoid _avoidAction = new Avoid();

		protected Avoid AvoidAction
		{
			get { return _avoidAction; }
		}

		protected ISkyActorView Actor { get; set; }

		protected IAIActionAssigner ActionAssigner { get; private set; }
		protected IAIActionEvaluator CurrentEvaluator { get; private set; }

		protected Transform ActorTransform { get; set; }
		protected Rigidbody ActorRigidbody { get; set; }

		public virtual void Init(ISkyActorView actor, ScriptDecisionMaker decisionMaker)
		{
			ActionAssigner = GetComponentInParent<IAIActionAssigner>();
			CurrentEvaluator = GetComponentInParent<IAIActionEvaluator>();
			Actor = actor;
			ActorTransform = actor.myTransform;
			ActorRigidbody = actor.myRigidbody;

			_avoidAction.Setup(1f, ActorTransform, GetComponentInParent<Blackboard>(), true);
		}

		public abstract void Run(float deltaTime);
	}
}
