/*
 * Serializable sway settings: a random start flag, intensity and its increase, frequency, and
 * per-axis switches for X, Y and Z.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class SwayShotModel : ShotModel
    {
        [Tooltip("acceleration factor")]
        public bool randomStart;
        public float intensity;
        public float increase;
        public float frequency = 1;
        public bool swayX;
        public bool swayY;
        public bool swayZ;
    }
}
