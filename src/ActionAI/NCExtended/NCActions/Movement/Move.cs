/*
 * Defines NodeCanvas action tasks that each work out a movement goal (a point, a rotation or a
 * distance rule) and hand it to an AI action of type T. Every task follows the same order: check
 * its input and end with EndAction(false) if that input is missing, then call base.OnExecute,
 * Action.Init, AssignAction and EndAction(true). NCExploreLevel and NCFlyThroughMap keep waypoint
 * state between executions, and they set that state up in OnInit.
 */
using System.Collections.Generic;
using System.Linq;
using ActionAI.Actions.AIHelpers;
using ActionAI.Actions.Movement;
using Evdarel;
using Evdarel.DalraDor;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Movement
{
	[Category("☼ Evdarel/Movement")]
	public class Move<T> : NCActionAITask<T> where T : BasicMove, new()
	{
		public BBParameter<Vector3> Target;

		protected override void OnExecute()
		{
			// Only varType is checked, because a Vector3 value itself can never be null.
			if (Target.varType == null)
			{
				EndAction(false);
				return;
			}

			// As in every task here, base.OnExecute runs only after validation has passed and
			// before Action.Init.
			base.OnExecute();

			Action.Init(Target.value);
			AssignAction();
			EndAction(true);
		}
	}

	[Category("☼ Evdarel/Movement")]
	public class MovePredict<T> : NCActionAITask<T> where T : BasicMove, new()
	{
		public BBParameter<Transform> Target;
		public float MaxPrediction = 4f;

		protected override void OnExecute()
		{
			if (Target.value == null)
			{
				EndAction(false);
				return;
			}

			var rigidbody = Target.value.GetComponent<Rigidbody>();
			if(rigidbody == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			// The predicted point uses the actor's position, the target's position and the
			// target's Rigidbody velocity, capped by MaxPrediction.
			var predictedPos = AIPrediction.PredictMove(Actor.position, Target.value.position, Target.value.GetComponent<Rigidbody>().velocity, MaxPrediction);
			Action.Init(predictedPos);
			AssignAction();
			EndAction(true);
		}
	}

    [Name("Align")]
	[Category("☼ Evdarel/Movement")]
	public class NCAlign : NCActionAITask<Align>
	{
		public BBParameter<Transform> AlignTo;
		public BBParameter<float> TargetAngle;
		public BBParameter<float> ZoneAngle;

		protected override void OnExecute()
		{
			if (AlignTo.value == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			// Align gets the target transform's own rotation, not a direction toward it.
			Action.Init(AlignTo.value.rotation, TargetAngle.value, ZoneAngle.value);
			AssignAction();
			EndAction(true);
		}
	}

	[Category("☼ Evdarel/Movement")]
	public class ClusterMove<T> : NCActionAITask<T> where T : SmoothMove, new()
    {
		[BlackboardOnly]
		public BBParameter<List<Transform>> Actors;

        public BBParameter<float> TargetRadius;
        public BBParameter<float> ZoneRadius;
		public BBParameter<AnimationCurve> DistanceInfluence;
		public BBParameter<float> MaxDistance;

		float _maxDistanceSqr;

		protected override string OnInit()
		{
			// The distance is squared once so it can later be compared with sqrMagnitude values.
			_maxDistanceSqr = MaxDistance.value * MaxDistance.value;
			return base.OnInit();
		}
	}

	[Name("Explore Level")]
	[Category("☼ Evdarel/Movement")]
	public class NCExploreLevel : NCActionAITask<Seek>
	{
		public BBParameter<float> ArrivedDistance = 20;
		public float RandomAngle = 40;

		[BlackboardOnly]
		public BBParameter<int> VisitedPoints;

		/// <summary>
		/// Holds the current waypoint; it starts at the actor's position, so the first execution
		/// counts as arrived and picks a fresh waypoint.
		/// </summary>
		Vector3 _target;
		float _arrivedDistanceSqr;
		LevelView _levelView;

		protected override string OnInit()
		{
			var result = base.OnInit();

			_arrivedDistanceSqr = ArrivedDistance.value * ArrivedDistance.value;
			_target = Actor.position;
			_levelView = GameView.Instance.LevelView;
			// Starts at -1 so the waypoint chosen on the first execution brings the count to 0.
			VisitedPoints.value = -1;

			return result;
		}

		protected override void OnExecute()
		{
			var towards = Actor.position - _target;

			//Waypoint reached
			towards.y = 0;
			if (towards.sqrMagnitude < _arrivedDistanceSqr)
			{
				_target.y = 0;
				// -_target.normalized points from the old waypoint toward the world origin, and
				// the random rotation spreads it by up to RandomAngle.
				var direction = RMath.RandomRotation(RandomAngle) * -_target.normalized;
				// The step length lies between half and twice LevelBounds; with LevelBounds 100
				// that is 50 to 200 units.
				_target += direction * Mathf.Lerp(_levelView.LevelBounds / 2, 2f * _levelView.LevelBounds, Random.value);

				// Pulls the waypoint back to LevelBounds + 50 from the origin. For example, with
				// LevelBounds 100 and magnitude 180, centerDistance is 30 and the waypoint ends up
				// at 150.
				var centerDistance = _target.magnitude - _levelView.LevelBounds - 50f;
				if (centerDistance > 0f)
					_target -= _target.normalized * centerDistance;

				_target.y = Actor.position.y;
				// The check uses a radius-10 sphere at the actor's height. If any non-trigger
				// collider on the pathfinding mask overlaps it, the waypoint is dropped; resetting
				// it to the actor's position makes the next execution pick again, and
				// VisitedPoints is not advanced.
				var col = Physics.OverlapSphere(_target, 10,
					GameModeSettings.Current.AIPathFindingRaycastMask, QueryTriggerInteraction.Ignore);
				if (col.Any())
				{
					_target = Actor.position;
					EndAction(false);
					return;
				}

				// The stored waypoint is kept on y = 0; the arrival test also ignores height.
				_target.y = 0;

				VisitedPoints.value += 1;
			}

			base.OnExecute();

			Action.Init(_target);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Face")]
	[Category("☼ Evdarel/Movement")]
	public class NCFace : NCActionAITask<Align>
	{

		public BBParameter<Vector3> Face;
		public BBParameter<float> TargetAngle;
		public BBParameter<float> ZoneAngle;

		protected override void OnExecute()
		{
			base.OnExecute();

			// Face is a point, so the rotation given to Align looks from the actor toward it.
			var dir = (Face.value - Actor.position).normalized;
			Action.Init(Quaternion.LookRotation(dir), TargetAngle.value, ZoneAngle.value);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Flank")]
	[Category("☼ Evdarel/Movement")]
	public class NCFlank : NCActionAITask<Align>
	{

		public BBParameter<Transform> Flank;
		public BBParameter<float> TargetAngle;
		public BBParameter<float> ZoneAngle;
		public bool KeepDistance = false;
		public float MinDistance = 20f;
		public float ZoneDistance = 40f;

		protected override void OnExecute()
		{
			if (Flank.value == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			var towards = Flank.value.position - Actor.position;
			var direction = towards.normalized;
			var rightAngle = Vector3.Angle(direction, Actor.right);
			var leftAngle = Vector3.Angle(direction, -Actor.right);
			var angle = rightAngle - leftAngle;
			// This is the direction rotated 90° in the XZ plane. For example, with the actor
			// facing +z and the target at +x, direction is (1,0,0) and dir is (0,0,1). With the
			// target at -x, dir is (0,0,-1) and the flip below turns it into (0,0,1). In both
			// cases the perpendicular on the actor's forward side is kept.
			var dir = new Vector3(-direction.z, 0, direction.x);
			if (angle > 0)
			{
				dir *= -1;
			}

			if (KeepDistance)
			{
				var minDistance = MinDistance * MinDistance;
				var zoneDistance = ZoneDistance * ZoneDistance;

				var diff = towards.sqrMagnitude - minDistance;

				// Inside MinDistance the actor heads straight away from the target.
				if (diff < 0)
				{
					dir = -direction;
				}
				else
				{
					// The blend runs from flanking toward the target. With MinDistance 20 and
					// ZoneDistance 40, a distance of 30 gives (900−400)/1600 = 0.3125. From about
					// 44.7 units out the weight reaches 1, and since Slerp clamps it, the actor
					// heads straight at the target.
					dir = Vector3.Slerp(dir, direction, (towards.sqrMagnitude - minDistance) / zoneDistance);
				}
			}

			dir = dir.normalized;

			Action.Init(Quaternion.LookRotation(dir), TargetAngle.value, ZoneAngle.value);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Fly Through Map")]
	[Category("☼ Evdarel/Movement")]
	public class NCFlyThroughMap : NCActionAITask<Seek>
	{
		public BBParameter<float> ArrivedDistance = 30;
		public float RandomAngle = 40;
		[SliderField(2, 10)]
		public int PathLength = 3;

		int _target;
		float _arrivedDistanceSqr;
		LevelView _levelView;
		Vector3[] _path;
		bool _finished;

		protected override string OnInit()
		{
			var result = base.OnInit();

			_arrivedDistanceSqr = ArrivedDistance.value * ArrivedDistance.value;
			_levelView = GameView.Instance.LevelView;

			// Builds the whole route once. With LevelBounds 100 and PathLength 3, the waypoints
			// are about 100 units apart.
			_path = new Vector3[PathLength];
			float averageDistance = 2f * _levelView.LevelBounds / (PathLength - 1);

			Vector3 dirToCenter = -Actor.position;
			dirToCenter.y = 0f;

			// The first waypoint lies ahead of the actor, within RandomAngle of its forward.
			_path[0] = Actor.position + RMath.RandomRotation(RandomAngle) * Actor.forward * averageDistance;
			// The following waypoints head from the actor's horizontal position toward the level
			// centre.
			Vector3 dir = dirToCenter.normalized;

			for (int i = 1; i < PathLength - 1; i++)
			{
				_path[i] = _path[i - 1] + RMath.RandomRotation(RandomAngle) * dir * averageDistance;

				int tFind = 3;
				// Out-of-bounds points are re-rolled up to three times with a fully random
				// rotation; the point is kept even if it is still outside after that.
				while (_path[i].sqrMagnitude > _levelView.LevelBoundsSqr && tFind > 0)
				{
					_path[i] = _path[i - 1] + Random.rotationUniform * dir * averageDistance;
					tFind--;
				}

				tFind = 3;
				// Points that overlap obstacles are nudged 16 units sideways in XZ up to three
				// times; the point may still overlap afterwards.
				while (Physics.OverlapSphere(_path[i], 16f, GameModeSettings.Current.AIPathFindingRaycastMask, QueryTriggerInteraction.Ignore).Any() && tFind > 0)
				{
					_path[i] += Random.insideUnitCircle.To3DXZ().normalized * 16f;
					tFind--;
				}
				dir = (_path[i] - _path[i - 1]).normalized;
			}

			// With PathLength 2 the loop is skipped, and dir stays the horizontal direction toward
			// the level centre.
			if (PathLength > 2)
				dir = (_path[PathLength - 2] - _path[PathLength - 3]).normalized;
			// The last waypoint lies 2 × LevelBounds beyond the one before it, continuing the
			// final leg with random spread.
			_path[PathLength - 1] = _path[PathLength - 2] + 2f * _levelView.LevelBounds * (RMath.RandomRotation(RandomAngle) * dir);

			_target = 0;

			return result;
		}

		protected override void OnExecute()
		{
			// Once set, _finished is never cleared here, so later executions succeed without
			// moving.
			if (_finished)
			{
				EndAction(true);
				return;
			}

			var towards = Actor.position - _path[_target];

			//Waypoint reached
			towards.y = 0;
			if (towards.sqrMagnitude < _arrivedDistanceSqr)
			{
				// Reaching the last waypoint makes the actor vanish once; no action is assigned
				// for that step.
				if (++_target == PathLength)
				{
					Actor.GetComponent<global::Actors.ActionAI.AISkyActor>().Vanish(2f);
					EndAction(true);
					_finished = true;
					return;
				}
			}

			base.OnExecute();

			Action.Init(_path[_target]);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Go Forward")]
	[Category("☼ Evdarel/Movement")]
	public class NCGoForward : NCActionAITask<Seek>
	{
		protected override void OnExecute()
		{
			// The point is recomputed every execution, 100 units ahead of the actor, so the seek
			// never arrives.
			var pos = Actor.position + Actor.forward * 100f;

			base.OnExecute();

			Action.Init(pos);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Go To Portal")]
	[Category("☼ Evdarel/Movement")]
	public class NCGoToPortal : NCActionAITask<Seek>
	{
		protected override void OnExecute()
		{
			// Fails when there is no level view or no active portal; otherwise it seeks the
			// portal's current position.
			if (GameView.Instance.LevelView == null || GameView.Instance.LevelView.CurrentActivePortalTransform == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			Action.Init(GameView.Instance.LevelView.CurrentActivePortalTransform.position);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Keep Distance")]
	[Category("☼ Evdarel/Movement")]
	public class NCKeepDistance : NCActionAITask<KeepInDistance>
	{
		public BBParameter<Transform> RotateTowards;

		public BBParameter<float> KeepDistance = 30f;
		public BBParameter<float> DistanceThreshold = 15f;

		public BBParameter<float> MaxPrediction = 4f;

		protected override void OnExecute()
		{
			if (RotateTowards.value == null)
			{
				EndAction(false);
				return;
			}

			var rigidbody = RotateTowards.value.GetComponent<Rigidbody>();
			if (rigidbody == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			// The three tuning values are written onto the action after Init and before
			// AssignAction.
			Action.Init(RotateTowards.value.position, rigidbody.velocity);
			Action.DistanceThreshold = DistanceThreshold.value;
			Action.KeepDistance = KeepDistance.value;
			Action.MaxPrediction = MaxPrediction.value;
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Rotate Towards ☼")]
	[Category("☼ Evdarel/Movement")]
	public class NCRotateTowards : NCActionAITask<Rotate>
	{
		public BBParameter<Transform> RotateTowards;
		public BBParameter<float> TargetAngle;
		public BBParameter<bool> OnlyRotate;

		protected override void OnExecute()
		{
			if (RotateTowards.value == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			// The rotation looks from the actor to the target's current position.
			var forward = (RotateTowards.value.position - Actor.position).normalized;
			Action.Init(Quaternion.LookRotation(forward), TargetAngle.value, OnlyRotate.value);
			AssignAction();
			EndAction(true);
		}
	}

	[Name("Stay Behind")]
	[Category("☼ Evdarel/Movement")]
	public class NCStayBehind : NCActionAITask<Arrive>
	{
		public BBParameter<Transform> Target;

		public float StayBehindDistance = 20f;
		public float TargetDistance = 10f;
		public float ArriveDistance = 40f;

		protected override void OnExecute()
		{
			if (Target.value == null)
			{
				EndAction(false);
				return;
			}

			// For example, a target at the origin facing +z with StayBehindDistance 20 gives
			// (0,0,-20).
			var pos = Target.value.position - Target.value.forward * StayBehindDistance;

			base.OnExecute();

			Action.Init(pos, TargetDistance, ArriveDistance);
			AssignAction();
			EndAction(true);
		}
	}
}
