/*
 * Steers along a given avoidance direction. Init turns distance and angle into ratios, which set
 * both the blend weight and, later, the speed read from inspector curves.
 */
using ActionAI.Core.AIActions;
using System;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    [Serializable]
    public class Avoid : AIMoveAction
    {
        public Avoid() { }

        [SerializeField] private AnimationCurve _speedCurve;
        [SerializeField] private float _baseWeight = 0.3f;
        [SerializeField] private AnimationCurve _weightDistanceCurve;
        [SerializeField] private AnimationCurve _weightAngleCurve;

        private Vector3 _direction;
        private float _distanceRatio;
        private float _angleRatio;

        public void Init(Vector3 direction, float distance, float maxDistance, float angle)
        {
            _direction = direction;
            _distanceRatio = distance / maxDistance;

            // Wraps angles above 180 to negative values, so 270 becomes -90 and gives an angle
            // ratio of 0.5.
            if (angle > 180f)
            {
                angle -= 360f;
            }

            _angleRatio = Math.Abs(angle) / 180f;

            // Weight can exceed 1; the Lerp calls in BlendDecision clamp it, so the running
            // decision is then fully replaced.
            Weight = _baseWeight + _weightDistanceCurve.Evaluate(1f - _distanceRatio) + _weightAngleCurve.Evaluate(_angleRatio);
        }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var baseDecision = new AIMoveDecision(_direction, _speedCurve.Evaluate(Mathf.Min(_distanceRatio, _angleRatio)));

            return decision.BlendDecision(baseDecision, Weight);


        }
    }
}
