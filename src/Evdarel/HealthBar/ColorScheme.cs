/*
 * Serializable pair of start and end colors for a health bar.
 */
using UnityEngine;

namespace Evdarel.HealthBar
{
    [System.Serializable]
    public struct ColorScheme
    {
        public Color Start;
        public Color End;
    }

}
