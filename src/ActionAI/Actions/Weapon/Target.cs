/*
 * Aims like Shoot, with the optional intercept lead but no spread, and sets Fire to false, so it
 * turns the fire direction toward the target without shooting.
 */
using ActionAI.Core.AIActions;
using Evdarel.DalraDor;
using UnityEngine;

namespace ActionAI.Actions.Weapon
{
    public class Target : AIFireAction
    {
        private Vector3 _target;

        public Target()
        { }

        public float PredictionStrength { get; set; }
        public float BulletSpeed { get; set; }
        public float WeaponRange { get; set; }
        public Vector3 TargetVelocity { get; set; }

        public void Init(Vector3 target)
        {
            _target = target;
            // Init resets WeaponRange to 100, so set it afterwards.
            WeaponRange = 100;
        }
        public override AIFireDecision Execute(AIFireDecision decision)
        {
            var aim = _target - Actor.position;
            if (PredictionStrength > 0 && RMath.PredictIntercept(Actor.position, BulletSpeed, _target, TargetVelocity, out var intercept))
            {
                aim = Vector3.LerpUnclamped(aim, intercept, PredictionStrength);
            }

            // Lerp clamps Weight to 0..1 before the blended direction is normalized.
            decision.Direction = Vector3.Lerp(decision.Direction, aim.normalized, Weight).normalized;
            decision.Fire = false;

            return decision;
        }
    }
}
