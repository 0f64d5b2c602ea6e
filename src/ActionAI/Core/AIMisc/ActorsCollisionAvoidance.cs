/*
 * Steers an actor away from the nearby plane it would meet soonest. Each Run collects planes
 * within _collisionRadius and, when _ignoreEnemies is set, drops those the faction matrix reports
 * for attack. For each remaining plane it predicts the time of closest approach from relative
 * position and velocity. The chosen plane's flattened relative position, reversed, is passed to
 * the avoid action, which is then assigned.
 */
using System;
using System.Collections.Generic;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using Evdarel;
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public class ActorsCollisionAvoidance : CollisionAvoidance
	{
		[SerializeField]
		private bool _ignoreEnemies;

		[SerializeField]
		private float _collisionRadius = 20f;

		[SerializeField]
		private float _minDistance = 5f;

		private ActorManager _manager;
		private float _twoRadius;
		private readonly List<ISkyActorView> _planes = new List<ISkyActorView>();

		public override void Init(ISkyActorView actor, ScriptDecisionMaker decisionMaker)
		{
			base.Init(actor, decisionMaker);
			_manager = GameView.Instance.LevelView.ActorManager;
			_twoRadius = _collisionRadius * 2f;
		}

		public override void Run(float deltaTime)
		{
			ISkyActorView closest = null;
			float bestScore = float.PositiveInfinity;
			float distanceToClosest = 0f;
			Vector3 relPos = Vector3.zero;
			Vector3 relVel = Vector3.zero;
			float minDist = 0f;
			Vector3 hitVelocity = Vector3.zero;

			_manager.GetNearPlanesNonAlloc(ActorTransform.position, _collisionRadius, Actor, _planes);
            if (_ignoreEnemies)
                _planes.RemoveAll(p => Actors.AI.FractionMatrix.Instance.CheckForAttack(Actor.ActorType, p.ActorType));

			for (int i = 0, length = _planes.Count; i < length; i++)
			{
				ISkyActorView plane = _planes[i];
				Vector3 relativePos = plane.myTransform.position - ActorTransform.position;
				Vector3 relativeVel = plane.myRigidbody.velocity - ActorRigidbody.velocity;
				float sqrmag = relativeVel.sqrMagnitude;
				float mag = Mathf.Sqrt(sqrmag);
				// t is the time of closest approach. A plane 30 units away closing at 10 units/s
				// gives a dot of -300 over 100, negated to 3 s, and a distAtT of 30 - 10*3 = 0.
				// That is within twice the radius, so the plane is kept.
				float t = Vector3.Dot(relativePos, relativeVel) / sqrmag * -1;
				float distance = relativePos.magnitude;
				float distAtT = distance - mag * t;
				if (distAtT > _twoRadius && distance > _minDistance)
					continue;

				if ((t > 0f && t < bestScore) || distance < minDist)
				{
					bestScore = t;
					closest = plane;
					distanceToClosest = distAtT;
					relPos = relativePos;
					relVel = relativeVel;
					minDist = distance;
					hitVelocity = plane.myRigidbody.velocity;
				}
			}

			if (closest == null)
				return;

			if (distanceToClosest > 0f && minDist > _minDistance)
				relPos = relPos + relVel * bestScore;

			relPos.y = 0f;
			relPos.Normalize();

			// An angle of 0 means the other plane is flying straight at this one.
			float angleDif = Vector3.Angle(ActorRigidbody.velocity, -hitVelocity);
			AvoidAction.Init(-relPos, minDist, _collisionRadius, angleDif);
			ActionAssigner.AssignAction(new ActionToAssign(AvoidAction, CurrentEvaluator, AIActionType.None));
		}
	}
}
