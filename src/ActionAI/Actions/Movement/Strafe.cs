/*
 * Circles a target sideways. It faces the target point captured by Init and moves perpendicular to
 * that direction at StrafeSpeed, bending the path toward or away from the target when outside the
 * distance band. Both the facing and the distance check use the vector from Init, so Init must run
 * again to follow a moving target.
 */
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public class Strafe : AIMoveAction
    {
        public Strafe()
        {}

        /// <summary>
        /// Used directly as the Lerp factor; CorrectionStrength reads and writes it as 1 minus the
        /// value, so setting CorrectionStrength to 0.8 makes the pull 0.2.
        /// </summary>
        private float _correctionStrength = 0.5f;
        private float _strafeSpeed = 1f;
        private float _keepDistanceSqr = 250;
        private float _distanceThresholdSqr = 100;

        protected Vector3 TargetVector { get; set; }
        protected Quaternion TargetDirection { get; set; }
        public float StrafeSpeed
        {
            get => _strafeSpeed;
            set => _strafeSpeed = value;
        }
        public float KeepDistance
        {
            get => Mathf.Sqrt(_keepDistanceSqr);
            set => _keepDistanceSqr = value * value;
        }
        public float DistanceThreshold
        {
            get => Mathf.Sqrt(_distanceThresholdSqr);
            set => _distanceThresholdSqr = value * value;
        }
        public float CorrectionStrength
        {
            get => 1f - _correctionStrength;
            set => _correctionStrength = 1f - value;
        }
        public bool StrafeRight { get; set; }

        public void Init(Vector3 targetPosition)
        {
            TargetVector = targetPosition - Actor.position;
            TargetDirection = Quaternion.LookRotation(TargetVector.normalized);
        }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var response = new AIMoveDecision { Speed = StrafeSpeed, FaceDirection = TargetDirection * Vector3.forward };
            // Ends as (-f.z, 0, f.x) when StrafeRight, else (f.z, 0, -f.x): two opposite vectors,
            // each perpendicular to the facing f in the XZ plane.
            response.MoveDirection = new Vector3(response.FaceDirection.z, 0, response.FaceDirection.x);

            if (StrafeRight)
            {
                response.MoveDirection.x *= -1;
            }
            else
            {
                response.MoveDirection.z *= -1;
            }

            var dist = TargetVector.sqrMagnitude;
            var above = dist - (_keepDistanceSqr * DesiredRange);
            var threshold = _distanceThresholdSqr * DesiredRange;

            // Uses the same squared band as KeepInDistance; the lerped vector can be shorter than
            // 1, and BlendDecisionWithFacing normalizes it after blending.
            if (above > threshold)
            {
                response.MoveDirection = Vector3.Lerp(response.MoveDirection, TargetVector.normalized, _correctionStrength);
            }
            else if (above < -threshold)
            {
                response.MoveDirection = Vector3.Lerp(response.MoveDirection, -TargetVector.normalized, _correctionStrength);
            }

            return decision.BlendDecisionWithFacing(response, Weight);
        }
    }
}
