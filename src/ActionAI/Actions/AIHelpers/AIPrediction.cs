/*
 * Predicts where a moving target will be by adding its velocity times a lead time of
 * sign(maxPrediction) times the smaller of |maxPrediction| and distance/speed.
 */
using UnityEngine;

namespace ActionAI.Actions.AIHelpers
{
    public static class AIPrediction
    {
        public static Vector3 PredictMove(Vector3 position, Vector3 target, Vector3 velocity, float maxPrediction)
        {
            var dir = target - position;
            var d = dir.magnitude;
            var speed = velocity.magnitude;

            float prediction;
            var absMax = Mathf.Abs(maxPrediction);
            // E.g. distance 20, speed 10 and max 5: 10 > 4, so the lead is 2.
            if (speed <= d / absMax)
            {
                prediction = maxPrediction;
            }
            else
            {
                prediction = Mathf.Sign(maxPrediction) * d / speed;
            }

            return target + (velocity * prediction);
        }
    }
}
