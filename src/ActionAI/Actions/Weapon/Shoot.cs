/*
 * Aims at a point, optionally leading a moving target via RMath.PredictIntercept, then adds a
 * random yaw spread and requests a shot, blending the aim into the running fire decision by
 * Weight.
 */
using ActionAI.Core.AIActions;
using Evdarel.DalraDor;
using UnityEngine;

namespace ActionAI.Actions.Weapon
{
    public class Shoot : AIFireAction
    {
        public Shoot()
        { }

        private Vector3 _target;
        private float _halfSpreadAngle;

        public float PredictionStrength { get; set; }
        public float BulletSpeed { get; set; }
        public float WeaponRange { get; set; }
        public Vector3 TargetVelocity { get; set; }

        public float SpreadAngle
        {
            get => 2f * _halfSpreadAngle;
            set => _halfSpreadAngle = value / 2f;
        }

        public void Init(Vector3 target)
        {
            _target = target;

            // Init resets the spread to 20 degrees in total and the range to 100, so set
            // SpreadAngle after Init.
            _halfSpreadAngle = 10;
            WeaponRange = 100;
        }
        public override AIFireDecision Execute(AIFireDecision decision)
        {
            var aim = _target - Actor.position;
            if (PredictionStrength > 0 && RMath.PredictIntercept(Actor.position, BulletSpeed, _target, TargetVelocity, out var intercept))
            {
                // LerpUnclamped lets a PredictionStrength above 1 push past intercept.
                aim = Vector3.LerpUnclamped(aim, intercept, PredictionStrength);
            }

            if (SpreadAngle > 0)
            {
                // The yaw is uniform within plus or minus the half spread; e.g. a half spread of
                // 10 and Random.value 0.75 give 5 degrees.
                aim = Quaternion.Euler(0, 2 * (Random.value - 0.5f) * _halfSpreadAngle, 0) * aim;
            }

            decision.Direction = Vector3.Lerp(decision.Direction, aim.normalized, Weight).normalized;
            decision.Fire = true;

            return decision;
        }
    }
}
