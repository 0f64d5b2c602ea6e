/*
 * Tuning for the flanking plane: how far to the side of its target it aims, and how far ahead.
 */
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class FlankingPlaneAIModel : PlaneAIModel
    {
        [Header("Elite War Machine")]
        public float DistanceToPlayer = 50;
        public float ForwardCorrection = 20;
    }
}
