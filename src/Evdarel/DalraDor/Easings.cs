/*
 * Easing curves for inputs in 0..1 that map 0 to 0 and 1 to 1. The InOut forms use the In curve on
 * the first half and the Out curve on the second.
 */
using UnityEngine;

namespace Evdarel.DalraDor
{
    public static class Easings
    {
        public static float QuadIn(float value)
        {
            return value * value;
        }

        public static float QuadOut(float value)
        {
            return -value * (value - 2);
        }

        public static float QuadInOut(float value)
        {
            // Example: 0.25 doubles to 0.5 and gives 0.125. 0.75 doubles to 1.5, decrements to 0.5
            // and gives 0.875.
            if ((value = value * 2) < 1) return 0.5f * value * value;
            return -0.5f * ((--value) * (value - 2) - 1);
        }

        public static float CubicIn(float value)
        {
            return value * value * value;
        }

        public static float CubicOut(float value)
        {
            return 1 + ((value = value - 1) * value * value);
        }

        public static float CubicInOut(float value)
        {
            if ((value = value * 2) < 1) return 0.5f * value * value * value;
            return 0.5f * ((value -= 2) * value * value + 2);
        }

    }
}
