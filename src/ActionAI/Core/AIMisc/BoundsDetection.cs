/*
 * Scripted decision that steers the actor back toward the world origin when it nears the level's
 * horizontal bounds. Each Run compares the actor's squared horizontal distance from the origin
 * against the squared bounds. When the actor is close to the edge, it assigns a Seek action toward
 * the origin. Collisions with non-actor objects lower that action's weight.
 */
using ActionAI.Actions.Movement;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using Evdarel;
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public class BoundsDetection : MonoBehaviour, IScriptDecision
	{
		[SerializeField]
		private float _dangerDistance = 20f;
		[SerializeField]
		private float _returnDistance = 120f;
		[SerializeField]
		private float _weight = 3f;
		[SerializeField]
		private float _hitMultiplier = 1f;
		[SerializeField]
		private float _timeBetweenHits = 0.8f;

		private bool _isInside;
		private int _hitCount;
		private float _bumpTimer;
		private Transform _actor;
		private Blackboard _blackboard;
		private IAIActionAssigner _assigner;
		private IAIActionEvaluator _evaluator;
		private Seek _action;
		private float _dangerDistanceSqr;
		float _returnDistanceSqr;

		public void Init(ISkyActorView actor, ScriptDecisionMaker decisionMaker)
		{
			actor.OnBeingHit += OnBump;
			_actor = actor.myTransform;
			_blackboard = GetComponentInParent<Blackboard>();
			_assigner = GetComponentInParent<IAIActionAssigner>();
			_evaluator = GetComponentInParent<IAIActionEvaluator>();
			_action = new Seek();
			_action.Setup(_weight, _actor, _blackboard, true);
			_dangerDistanceSqr = _dangerDistance * _dangerDistance;
			_returnDistanceSqr = _returnDistance * _returnDistance;
		}

		private void OnBump(object sender, EventArgs<Collision> e)
		{
			_bumpTimer = _timeBetweenHits;
			var actor = e.Value.transform.GetComponentInParent<ISkyActorView>();

			if (actor == null)
			{
				// Only hits on objects without an ISkyActorView are counted. Each bump restarts
				// the timer, and the count resets once _timeBetweenHits passes without another
				// bump.
				++_hitCount;
			}
		}

		public void Run(float deltaTime)
		{
			if (_bumpTimer > 0f)
			{
				_bumpTimer -= deltaTime;

				if (_bumpTimer <= 0f)
				{
					_hitCount = 0;
				}
			}

			var playerPos = _actor.position - Vector3.zero;
			playerPos.y = 0f;

			// Once triggered, the next check adds the larger return margin (120 squared = 14400
			// instead of 20 squared = 400), so steering continues until the actor is well inside.
			float distanceSqr = !_isInside ? _dangerDistanceSqr : _returnDistanceSqr;

			_isInside = false;

			if (playerPos.sqrMagnitude + distanceSqr > GameView.Instance.LevelView.LevelBoundsSqr)
			{
				_isInside = true;
				var newDestination = Vector3.zero;

				// With weight 3 and multiplier 1, two hits give weight 1 and three or more give 0.
				_action.Weight = Mathf.Max(0f, _weight - _hitMultiplier * _hitCount);
				_action.Init(newDestination);
				_assigner.AssignAction(new ActionToAssign(_action, _evaluator, AIActionType.None));
			}
		}
	}
}
