/*
 * Casts three rays, one along the velocity and one at each of ±_raycastAngle to it. It takes the
 * nearest hit on the pathfinding mask and steers away from it through the shared Avoid action.
 * Without a hit, it keeps reassigning the last avoidance for _avoidTime seconds.
 */
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAssigners;
using Evdarel;
using Evdarel.DalraDor;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public class RaycastCollisionAvoidance : CollisionAvoidance
	{
		[SerializeField]
		private float _lookAhead = 30, _sidesLookAhead = 15;

		[SerializeField]
		private float _raycastAngle = 50;

		[SerializeField]
		private float _avoidAngle = 40;

		[SerializeField]
		private float _avoidTime = 0.3f;

		private readonly Quaternion[] _rotations = new Quaternion[3];

		private LayerMask _aiCollisionMask;

		private float _lastAvoid;
		private Vector3 _lastDirection;
		private float _lastDistance;
		private float _lastAngle;

		public override void Init(ISkyActorView actor, ActionAI.Core.AIDecisionMakers.ScriptDecisionMaker decisionMaker)
		{
			base.Init(actor, decisionMaker);
			_aiCollisionMask = GameModeSettings.Current.AIPathFindingRaycastMask;

			// The side rotations are built once here, so later changes to _raycastAngle do not
			// affect them.
			_rotations[0] = Quaternion.identity;
			_rotations[1] = Quaternion.Euler(0, -1 * _raycastAngle, 0);
			_rotations[2] = Quaternion.Euler(0, _raycastAngle, 0);
		}

		public override void Run(float deltaTime)
		{
			float hitDist = float.PositiveInfinity;
			RaycastHit hit = new RaycastHit();
			Vector3 forwardVel = ActorRigidbody.velocity.normalized;

			float distance = _lookAhead;
			for (int i = 0; i < 3; i++)
			{
				var raycastDirection = _rotations[i] * forwardVel;
				Debug.DrawRay(ActorTransform.position, raycastDirection * distance, Color.blue);
				RaycastHit tempHit;
				var hasHit = Physics.Raycast(new Ray(ActorTransform.position, raycastDirection), out tempHit, distance,
					(int)_aiCollisionMask, QueryTriggerInteraction.Ignore);
				// Only the forward ray uses _lookAhead; the two side rays use _sidesLookAhead.
				distance = _sidesLookAhead;
				if (!hasHit) continue;
				float dist = (tempHit.point - ActorTransform.position).sqrMagnitude;
				if (dist < hitDist)
				{
					hitDist = dist;
					hit = tempHit;
				}
			}
			if (!float.IsPositiveInfinity(hitDist))
			{
				float angle = RMath.SignedAngle(Quaternion.LookRotation(forwardVel),
					Quaternion.LookRotation((hit.point - ActorTransform.position).normalized));
				// An obstacle within _avoidAngle of the heading is fled directly. One further to
				// the side rotates the velocity by twice the angle the other way, so 60 degrees
				// gives a 120 degree turn.
				if (Mathf.Abs(angle) < _avoidAngle)
				{
					_lastDirection = ActorTransform.position - hit.point;
				}
				else
				{
					_lastDirection = Quaternion.Euler(0, 2 * -angle, 0) * ActorRigidbody.velocity;
				}
				_lastDirection.Normalize();
				_lastAvoid = Time.time;
				_lastDistance = Mathf.Sqrt(hitDist);
				_lastAngle = angle;
			}
			else
				if (Time.time - _lastAvoid > _avoidTime)
					return;
			AvoidAction.Init(_lastDirection, _lastDistance, _lookAhead, _lastAngle);
			ActionAssigner.AssignAction(new ActionToAssign(AvoidAction, CurrentEvaluator, AIActionType.None));
		}
	}
}
