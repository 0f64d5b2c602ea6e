/*
 * Moves an AI plane through its Rigidbody. UpdateAI reads a move decision from the evaluator and
 * stores it as Steering. OnFixedUpdate then turns toward that direction, ramps Speed toward the
 * requested value within the acceleration limit, and applies a forward impulse. The serialized
 * flag chooses between a capped rotation toward the target and a yaw torque. Deactivate pauses
 * movement, saves the velocity and silences the child audio sources, and Activate reverses all of
 * it.
 */
using System;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using ActionAI.Core.AIMisc;
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Core.AIControllers
{
	public class AIPlaneController : BaseAIController, IActivable
	{
		private Vector3 _savedVelocity;

		[SerializeField]
		private float _maxTurnAngle = 100f, _minSpeed = 2.5f, _maxSpeed = 3f, _maxAccel = 0.5f;

		[SerializeField]
		private bool _directRotation = true;

		#region Properties

		public Quaternion Rotation { get; set; }

		public float Speed { get; protected set; }

		public bool CanMove { get; set; }

		public AIMoveDecision Steering { get; protected set; }

		public Quaternion TargetRotation { get; protected set; }

		protected Rigidbody AIRigidbody { get; private set; }

		protected AudioSource[] Audio { get; private set; }

		public float MaxTurnAngle
		{
			get { return _maxTurnAngle; }
			set { _maxTurnAngle = value; }
		}

		public float MinSpeed
		{
			get { return _minSpeed; }
			set { _minSpeed = value; }
		}

		public float MaxSpeed
		{
			get { return _maxSpeed; }
			set { _maxSpeed = value; }
		}

		public float MaxAccel
		{
			get { return _maxAccel; }
			set { _maxAccel = value; }
		}

		#endregion

		public void SetConfigData(float maxTurnAngle, float minSpeed, float maxSpeed, float maxAccel)
		{
			_maxTurnAngle = maxTurnAngle;
			_minSpeed = minSpeed;
			_maxSpeed = maxSpeed;
			_maxAccel = maxAccel;
		}

		#region MonoBehaviour Lifecycle

		protected void Awake()
		{
			RegisterFixedUpdate();
			CanMove = true;
			// Awake caches these components, and Activate, Deactivate and OnFixedUpdate use them
			// directly, so a Rigidbody on the same object is required.
			AIRigidbody = GetComponent<Rigidbody>();
			Audio = GetComponentsInChildren<AudioSource>();

			Rotation = transform.rotation;
		}

		#endregion

		public override void UpdateAI(float deltaTime)
		{
			if (Evaluator == null)
				return;
			object evaluated = Evaluator.Evaluate();
			if (evaluated != null)
			{
				var decision = (AIMoveDecision) evaluated;
				// The decision is flattened to the horizontal plane, and its Speed is treated as a
				// fraction of _maxSpeed. A value of 0.5 with a max of 3 becomes 1.5, which
				// OnFixedUpdate still clamps up to _minSpeed (2.5 by default).
				decision.MoveDirection.y = 0;
				decision.MoveDirection.Normalize();
				decision.Speed = decision.Speed*_maxSpeed;
				Steering = decision;
			}
		}

		public override void OnFixedUpdate()
		{
			if (!CanMove)
				return;

			var moveDir = Steering.MoveDirection;
			Debug.DrawRay(transform.position, moveDir*10, Color.green);
			// A zero move direction, as before any decision arrives, falls back to the current
			// forward so that LookRotation gets a nonzero vector.
			if (Math.Abs(moveDir.sqrMagnitude) < Mathf.Epsilon)
				moveDir = transform.forward;

			//ROTATE
			if (_directRotation)
			{
				TargetRotation = Quaternion.LookRotation(moveDir);
				Rotation = Quaternion.RotateTowards(Rotation, TargetRotation, _maxTurnAngle*Time.fixedDeltaTime);
				AIRigidbody.MoveRotation(Rotation);
			}
			else
			{
				float angle = Vector3.SignedAngle(transform.forward, moveDir, Vector3.up);
				// Within one degree the rotation snaps to the target. Otherwise a yaw torque of
				// _maxTurnAngle * fixedDeltaTime is applied in the direction of the signed angle.
				if (Mathf.Abs(angle) < 1)
				{
					AIRigidbody.rotation = Quaternion.LookRotation(moveDir);
				}
				else
				{
					angle = Mathf.Sign(angle)*_maxTurnAngle*Time.fixedDeltaTime;
					AIRigidbody.AddTorque(Vector3.up*angle, ForceMode.Acceleration);
				}
			}

			var velocity = AIRigidbody.velocity;
			// Keeping only the forward component of velocity removes sideways drift after a turn.
			velocity = Vector3.Project(velocity, transform.forward);
			AIRigidbody.velocity = velocity;

			float accel = (Steering.Speed - Speed)/Time.fixedDeltaTime;
			accel = Mathf.Clamp(accel, -_maxAccel, _maxAccel);

			//SPEED
			Speed += accel*Time.fixedDeltaTime;
			Speed = Mathf.Clamp(Speed, _minSpeed, _maxSpeed);

			//POSITION
			AIRigidbody.AddRelativeForce(Vector3.forward*Speed, ForceMode.Impulse);
		}

		public void Activate()
		{
			enabled = true;
			RegisterFixedUpdate();
			CanMove = true;
			// Restores the velocity saved by the last Deactivate; before any Deactivate it is
			// zero.
			AIRigidbody.velocity = _savedVelocity;
			for (int i = Audio.Length - 1; i >= 0; i--)
				Audio[i].enabled = true;
		}

		public void Deactivate()
		{
			UnregisterFixedUpdate();
			CanMove = false;
			_savedVelocity = AIRigidbody.velocity;
			AIRigidbody.velocity = Vector3.zero;
			for (int i = Audio.Length - 1; i >= 0; i--)
				Audio[i].enabled = false;
		}
	}
}
