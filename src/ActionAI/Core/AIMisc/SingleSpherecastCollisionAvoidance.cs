/*
 * Sweeps a sphere ahead along this component's forward. When it meets something other than the
 * actor itself, it steers sideways, perpendicular to the actor's forward, and away from any
 * obstacle found on that side. The last avoidance is repeated for _avoidTime seconds after the
 * last detection.
 */
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAssigners;
using Evdarel;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public class SingleSpherecastCollisionAvoidance : CollisionAvoidance
	{
		[SerializeField]
		private float _lookAhead = 10;

		[SerializeField]
		private float _avoidTime = 0.3f;

		[SerializeField]
		private float _sphereSize = 3, _sphereOffset = 0.5f;

		[SerializeField]
		private int _tests = 2;

		[SerializeField]
		private bool _ignoreEnemies;

		[SerializeField]
		private bool _ignoreActors;

		private LayerMask _aiCollisionMask;

		private float _lastAvoid;
		private Vector3 _lastDirection;
		private float _lastDistance;
		private RaycastHit[] _rayHits;

		public override void Init(ISkyActorView actor, ActionAI.Core.AIDecisionMakers.ScriptDecisionMaker decisionMaker)
		{
			base.Init(actor, decisionMaker);
			// The buffer size caps how many hits both the sphere cast and the side raycast can
			// report.
			_rayHits = new RaycastHit[_tests];
			_aiCollisionMask = GameModeSettings.Current.AIPathFindingRaycastMask;
		}

		public override void Run(float deltaTime)
		{
			RaycastHit hit = new RaycastHit();
            var dir = transform.forward;

			ISkyActorView actor = null;

            var numObjs = Physics.SphereCastNonAlloc(ActorTransform.position + dir * _sphereOffset, _sphereSize, dir, _rayHits,
                            _lookAhead - _sphereOffset, (int) _aiCollisionMask, QueryTriggerInteraction.Ignore);

			if (numObjs != 0)
			{
				hit = _rayHits[0];
				actor = hit.collider.GetComponentInParent<ISkyActorView>();
				var numTests = 1;
				// Skips hits on the actor itself, on any actor when _ignoreActors is set, and on
				// enemies when _ignoreEnemies is set, until the returned hits run out.
				while ((hit.transform == Actor.myTransform || (_ignoreActors && actor != null) || (_ignoreEnemies && actor != null && Actors.AI.FractionMatrix.Instance.CheckForAttack(Actor.ActorType, actor.ActorType))) && numTests < numObjs)
				{
					hit = _rayHits[numTests++];
					actor = hit.collider.GetComponentInParent<ISkyActorView>();
				}
			}

			if (hit.collider != null)
			{
                if (actor == null || actor.myTransform != ActorTransform)
                {
					var hitDist = hit.point;
					// A zero point is left unchanged, so the distance becomes 0.
					if (hitDist != Vector3.zero)
						hitDist -= ActorTransform.position;
					hitDist.y = 0;

					var distance = hitDist.sqrMagnitude;
					var actorForward = ActorTransform.forward;
					// This is the forward rotated 90 degrees in the horizontal plane, so (0,0,1)
					// gives (-1,0,0). It is flipped when it points more than 90 degrees away from
					// the cast direction.
					var avoidDirection = new Vector3(-actorForward.z, 0, actorForward.x);
					avoidDirection = avoidDirection.normalized;

					if (Vector3.Angle(avoidDirection, dir) > 90)
						avoidDirection *= -1;

					numObjs = Physics.RaycastNonAlloc(ActorTransform.position, avoidDirection, _rayHits, _lookAhead,
						(int) _aiCollisionMask, QueryTriggerInteraction.Ignore);

					if (numObjs != 0)
					{
						hit = _rayHits[0];
						var numTests = 1;
						while (hit.transform == Actor.myTransform && numTests < numObjs)
							hit = _rayHits[numTests++];
						// If something other than the actor is hit on that side, the avoidance
						// goes the other way.
						if (hit.collider != null && hit.transform != Actor.myTransform)
							avoidDirection *= -1;
					}
					_lastDirection = avoidDirection;
					_lastDistance = Mathf.Sqrt(distance);
					_lastAvoid = Time.time;
				}
				else
					if (Time.time - _lastAvoid > _avoidTime) return;

			}
			else
				if (Time.time - _lastAvoid > _avoidTime)
					return;

			// A fixed 180 is passed as the angle, unlike the other avoiders, which pass a measured
			// one.
			AvoidAction.Init(_lastDirection, _lastDistance, _lookAhead, 180);
			ActionAssigner.AssignAction(new ActionToAssign(AvoidAction, CurrentEvaluator, AIActionType.None));
		}
	}
}
