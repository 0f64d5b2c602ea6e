using UnityEngine;

namespace Utils.Helpers
{
    public abstract class QuaternionHelper
    {

        /// <summary>
        /// Lerps a rotation from a certain position to another rotation around origin (i.e. Turret aiming at the Target)
        /// </summary>
        public static Quaternion LookAtLerp(Quaternion rotation, Vector3 from, Vector3 to, float amount)
        {
            return Quaternion.Lerp(rotation, Quaternion.LookRotation(to - from), amount);
        }

        /// <summary>
        /// Slerps a rotation from a certain position to another rotation around origin (i.e. Turret aiming at the Target)
        /// </summary>
        public static Quaternion LookAtSlerp(Quaternion rotation, Vector3 from, Vector3 to, float amount)
        {
            return Quaternion.Slerp(rotation, Quaternion.LookRotation(to - from), amount);
        }

        /// <summary>
        /// Lerps from one Rotation to another and overshoots.
        /// </summary>
        public static Quaternion LerpWithOvershoot(Quaternion from, Quaternion to, float t)
        {
            // Beyond 1, the rotation from `from` to `to` is applied again on top of the result for
            // t - 1. For example, t = 1.5 gives the halfway point followed by one more full step.
            if(t > 1)
            {
                var a = LerpWithOvershoot(from, to, t - 1);
                return a * Quaternion.Inverse(from) * to;
            }
            if(t < 0)
            {
                // Below 0, the ends are swapped and 1 - t is used, which is greater than 1 and so
                // goes through the branch above.
                return LerpWithOvershoot(to, from, 1 - t);
            }

            return Quaternion.Lerp(from, to, t);
        }

        /// <summary>
        /// Slerps from one Rotation to another and overshoots.
        /// </summary>
        public static Quaternion SlerpWithOvershoot(Quaternion from, Quaternion to, float t)
        {
            if (t > 1)
            {
                // Beyond 1, the result at t/2 is composed with itself relative to `from`. For
                // example, t = 2 applies the delta at t = 1 twice.
                var a = SlerpWithOvershoot(from, to, t / 2);
                return a * Quaternion.Inverse(from) * a;
            }
            if (t < 0)
            {
                return SlerpWithOvershoot(to, from, 1 - t);
            }

            return Quaternion.Slerp(from, to, t);
        }
    }
}
