/*
 * Sidesteps something coming along incomingDirection by moving perpendicular to it, with a weight
 * and speed that grow as the distance falls.
 */
using ActionAI.Core.AIActions;
using System;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    [Serializable]
    public class AvoidIncoming : AIMoveAction
    {
        public AvoidIncoming() { }

        [SerializeField] private float _baseWeight = 0.3f;

        private Vector3 _direction;
        private float _distanceRatio;

        private Vector3 _forward;

        public void Init(Vector3 incomingDirection, float distance, float maxDistance, Vector3 forward)
        {
            _direction = incomingDirection;
            _forward = forward;
            _distanceRatio = distance / maxDistance;

            // E.g. distance 25 of 100 gives ratio 0.25, weight base plus 0.75 and speed 0.75.
            Weight = _baseWeight + 1f - _distanceRatio;
        }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            // Rotates the incoming direction 90 degrees about the vertical axis, dropping y;
            // flipping it when it is over 90 degrees from forward keeps the sidestep on the
            // forward side.
            var dir = new Vector3(_direction.z, 0, -_direction.x);

            var a = Vector3.Angle(dir, _forward);
            if(a > 90f)
            {
                dir *= -1;
            }
            
            var baseDecision = new AIMoveDecision(dir, 1f - _distanceRatio);

            return decision.BlendDecision(baseDecision, Weight);
        }
    }
}
