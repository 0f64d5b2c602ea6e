/*
 * Drives a drone each physics step from the plane controller's Steering data. Unlike the plane, it
 * turns toward the steering face direction, falling back to the move direction and then the
 * current forward. It pushes along the move direction in world space and does not project velocity
 * onto forward.
 */
using UnityEngine;

namespace ActionAI.Core.AIControllers {
	public class AIDroneController : AIPlaneController {
		public override void OnFixedUpdate() {
			if (!CanMove)
				return;

			var moveDir = Steering.MoveDirection;
			var faceDir = Steering.FaceDirection;
			Debug.DrawRay (transform.position, moveDir * 10, Color.green);
			Debug.DrawRay (transform.position, faceDir * 10, Color.cyan);

			if (moveDir.sqrMagnitude < Mathf.Epsilon)
				moveDir = transform.forward;
			if (faceDir.sqrMagnitude < Mathf.Epsilon)
				faceDir = moveDir;

			TargetRotation = Quaternion.LookRotation (faceDir);

			//ROTATE
			Rotation = Quaternion.RotateTowards (Rotation, TargetRotation, MaxTurnAngle * Time.fixedDeltaTime);
			AIRigidbody.MoveRotation (Rotation);

			// This is the same speed ramp as the plane. For example, a target of 3, a current
			// speed of 2.5 and a step of 0.02 give 25, which is clamped to MaxAccel.
			float accel = (Steering.Speed - Speed) / Time.fixedDeltaTime;
			accel = Mathf.Clamp (accel, -MaxAccel, MaxAccel);

			//SPEED
			Speed += accel * Time.fixedDeltaTime;
			Speed = Mathf.Clamp (Speed, MinSpeed, MaxSpeed);

			//POSITION
			AIRigidbody.AddForce (moveDir * Speed, ForceMode.Impulse);
		}
	}
}
