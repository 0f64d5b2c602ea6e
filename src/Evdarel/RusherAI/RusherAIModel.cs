/*
 * Rusher distances, a floor for the dare distance, the scaling from approach speed, and the
 * runtime retreat flag.
 */
using UnityEngine;

namespace Evdarel.RusherAI
{
    [System.Serializable]
    public class RusherAIModel : PlaneAIModel
    {
        [HideInInspector]
        public bool IsRetreating;

        [Header("Rusher")]
        public float RetreatDistance = 80f;
        public float DareDistance = 20f;
        public float MinDareDistance = 10f;
        public float ScareMultiplier = 0.9f;


    }
}
