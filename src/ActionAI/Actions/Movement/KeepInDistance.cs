/*
 * Holds the actor in a distance band around a target. It faces the target, moves toward it when
 * too far and away from it when too close, and stops in between. Distances are compared squared,
 * and the target position is led by AIPrediction using MaxPrediction.
 */
using ActionAI.Actions.AIHelpers;
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public class KeepInDistance : AIMoveAction
    {
        public KeepInDistance()
        { }

        /// <summary>
        /// Stored squared; the defaults match a KeepDistance of about 15.8 and a DistanceThreshold
        /// of 10.
        /// </summary>
        private float _keepDistanceSqr = 250;
        private float _distanceThresholdSqr = 100;

        protected Vector3 TargetPosition { get; set; }
        protected Quaternion TargetDirection { get; set; }
        protected Vector3 TargetVelocity { get; set; }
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

        public float MaxPrediction { get; set; }

        public void Init(Vector3 targetPosition, Vector3 velocity)
        {
            TargetPosition = targetPosition;
            // Facing is fixed at Init from the actor's position at that moment; Execute does not
            // update it.
            TargetDirection = Quaternion.LookRotation((targetPosition - Actor.position).normalized);
            TargetVelocity = velocity;
        }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var response = new AIMoveDecision { Speed = 0, FaceDirection = TargetDirection * Vector3.forward };

            // With MaxPrediction 0 and a non-zero distance the lead is 0, so the predicted
            // position is the target itself.
            var predictedPosition = AIPrediction.PredictMove(Actor.position, TargetPosition, TargetVelocity, MaxPrediction);
            var actorToTarget = predictedPosition - Actor.position;
            var dist = actorToTarget.sqrMagnitude;

            var above = dist - (_keepDistanceSqr * DesiredRange);
            var threshold = _distanceThresholdSqr * DesiredRange;

            // With DesiredRange 1 and the defaults, it closes in above a squared distance of 350
            // and backs off below 150; otherwise Speed stays 0.
            if (above > threshold)
            {
                response.MoveDirection = actorToTarget.normalized;
                response.Speed = 1f;
            }
            else if (above < -threshold)
            {
                response.MoveDirection = -actorToTarget.normalized;
                response.Speed = 1f;
            }

            return decision.BlendDecisionWithFacing(response, Weight);
        }
    }
}
