/*
 * Maps a progress value t to an eased result, either by sampling a Unity AnimationCurve or by one
 * of the fixed formulas picked through the EaseFunctions enum. The float GetEase overloads compute
 * the value. The Vector2, Vector3 and Quaternion overloads ask them for a factor on the 0 to 1
 * scale and pass it, with the endpoints, to the VectorHelper and QuaternionHelper interpolation
 * methods. GetPingPong splits t into whole and fractional parts and plays the fraction forward or
 * backward depending on whether the whole part is odd or even. Nothing is stored between calls, so
 * the methods can be called in any order.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace Utils
{
    /// <summary>
    /// Holds only static members, so it is used through the type name and never instantiated.
    /// </summary>
    public abstract class Ease
    {
        #region EaseMethods
        /// <summary>
        /// Each named value except None has a matching method below, and the EaseFunctions switch
        /// in GetEase maps each one to it. A new value needs both a method and a case there, or
        /// GetEase falls through and returns 0.
        /// </summary>
        public enum EaseFunctions
        {
            Linear, Hermite, Boing, StationaryBounce,
            QuadraticEaseOut, QuadraticEaseIn, QuadraticEaseInOut, QuadraticEaseOutIn,
            ExponentialEaseOut, ExponentialEaseIn, ExponentialEaseInOut, ExponentialEaseOutIn,
            CubicEaseOut, CubicEaseIn, CubicEaseInOut, CubicEaseOutIn,
            QuarticEaseOut, QuarticEaseIn, QuarticEaseInOut, QuarticEaseOutIn,
            QuinticEaseOut, QuinticEaseIn, QuinticEaseInOut, QuinticEaseOutIn,
            CircularEaseOut, CircularEaseIn, CircularEaseInOut, CircularEaseOutIn,
            SineEaseOut, SineEaseIn, SineEaseInOut, SineEaseOutIn,
            ElasticEaseOut, ElasticEaseIn, ElasticEaseInOut, ElasticEaseOutIn,
            BounceEaseOut, BounceEaseIn, BounceEaseInOut, BounceEaseOutIn,
            BackEaseOut, BackEaseIn, BackEaseInOut, BackEaseOutIn,
            None
        }

        /// <summary>
        /// Scales the curve's sample into the from..to range. t is not clamped here, so values
        /// outside the curve's keys follow the curve's own wrap settings. If the curve overshoots
        /// 1, the result passes to.
        /// </summary>
        public static float GetEase(AnimationCurve curve, float t, float from = 0.0f, float to = 1.0f)
        {
            return from + (to - from) * curve.Evaluate(t);
        }
        
        public static Vector2 GetEase(AnimationCurve curve, float t, Vector2 from, Vector2 to)
        {
            // Samples the curve on the unit range and uses that as the blend factor between the
            // vectors.
            return Utils.Helpers.VectorHelper.LerpWithOvershoot(from, to, GetEase(curve, t, 0.0f, 1.0f));
        }
        
        public static Vector3 GetEase(AnimationCurve curve, float t, Vector3 from, Vector3 to)
        {
            return Utils.Helpers.VectorHelper.LerpWithOvershoot(from, to, GetEase(curve, t, 0.0f, 1.0f));
        }
        
        public static Quaternion GetEase(AnimationCurve curve, float t, Quaternion from, Quaternion to)
        {
            // The rotation overload uses the same unit-range factor with the quaternion helper
            // instead of the vector one.
            return Utils.Helpers.QuaternionHelper.SlerpWithOvershoot(from, to, GetEase(curve, t, 0.0f, 1.0f));
        }
        
        public static float GetPingPong(AnimationCurve curve, float t, float from = 0.0f, float to = 1.0f)
        {
            // An odd whole part plays from→to, and an even one plays to→from. For t=0.3 the floor
            // is 0, so the result is GetEase(curve, 0.3, to, from), and at t=1.3 it is
            // GetEase(curve, 0.3, from, to). For negative t, C# % keeps the sign: Floor(-0.5)=-1
            // gives -1 % 2 = -1, so it takes the to→from branch.
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(curve, t - Mathf.Floor(t), from, to)) : (GetEase(curve, t - Mathf.Floor(t), to, from));
        }
        
        public static Vector2 GetPingPong(AnimationCurve curve, float t, Vector2 from, Vector2 to)
        {
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(curve, t - Mathf.Floor(t), from, to)) : (GetEase(curve, t - Mathf.Floor(t), to, from));
        }
        
        public static Vector3 GetPingPong(AnimationCurve curve, float t, Vector3 from, Vector3 to)
        {
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(curve, t - Mathf.Floor(t), from, to)) : (GetEase(curve, t - Mathf.Floor(t), to, from));
        }
        
        public static Quaternion GetPingPong(AnimationCurve curve, float t, Quaternion from, Quaternion to)
        {
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(curve, t - Mathf.Floor(t), from, to)) : (GetEase(curve, t - Mathf.Floor(t), to, from));
        }
        
        /// <summary>
        /// Returns the raw formula result, with from and to passed through unchanged. Many formulas
        /// add to onto from rather than ending at it.
        /// </summary>
        public static float GetEase(EaseFunctions function, float t, float from = 0.0f, float to = 1.0f)
        {
            switch(function)
            {
                case EaseFunctions.Linear: return Linear(t, from, to);
                // None ignores t and the range and always gives 1, so the vector and rotation
                // overloads receive a factor of 1.
                case EaseFunctions.None: return 1;
                case EaseFunctions.Hermite: return Hermite(t, from, to);
                case EaseFunctions.Boing: return Boing(t, from, to);
                case EaseFunctions.StationaryBounce: return StationaryBounce(t, from, to);
                case EaseFunctions.QuadraticEaseOut: return QuadraticEaseOut(t, from, to);
                case EaseFunctions.QuadraticEaseIn: return QuadraticEaseIn(t, from, to);
                case EaseFunctions.QuadraticEaseInOut: return QuadraticEaseInOut(t, from, to);
                case EaseFunctions.QuadraticEaseOutIn: return QuadraticEaseOutIn(t, from, to);
                case EaseFunctions.ExponentialEaseOut: return ExponentialEaseOut(t, from, to);
                case EaseFunctions.ExponentialEaseIn: return ExponentialEaseIn(t, from, to);
                case EaseFunctions.ExponentialEaseInOut: return ExponentialEaseInOut(t, from, to);
                case EaseFunctions.ExponentialEaseOutIn: return ExponentialEaseOutIn(t, from, to);
                case EaseFunctions.CubicEaseOut: return CubicEaseOut(t, from, to);
                case EaseFunctions.CubicEaseIn: return CubicEaseIn(t, from, to);
                case EaseFunctions.CubicEaseInOut: return CubicEaseInOut(t, from, to);
                case EaseFunctions.CubicEaseOutIn: return CubicEaseOutIn(t, from, to);
                case EaseFunctions.QuarticEaseOut: return QuarticEaseOut(t, from, to);
                case EaseFunctions.QuarticEaseIn: return QuarticEaseIn(t, from, to);
                case EaseFunctions.QuarticEaseInOut: return QuarticEaseInOut(t, from, to);
                case EaseFunctions.QuarticEaseOutIn: return QuarticEaseOutIn(t, from, to);
                case EaseFunctions.QuinticEaseOut: return QuinticEaseOut(t, from, to);
                case EaseFunctions.QuinticEaseIn: return QuinticEaseIn(t, from, to);
                case EaseFunctions.QuinticEaseInOut: return QuinticEaseInOut(t, from, to);
                case EaseFunctions.QuinticEaseOutIn: return QuinticEaseOutIn(t, from, to);
                case EaseFunctions.CircularEaseOut: return CircularEaseOut(t, from, to);
                case EaseFunctions.CircularEaseIn: return CircularEaseIn(t, from, to);
                case EaseFunctions.CircularEaseInOut: return CircularEaseInOut(t, from, to);
                case EaseFunctions.CircularEaseOutIn: return CircularEaseOutIn(t, from, to);
                case EaseFunctions.SineEaseOut: return SineEaseOut(t, from, to);
                case EaseFunctions.SineEaseIn: return SineEaseIn(t, from, to);
                case EaseFunctions.SineEaseInOut: return SineEaseInOut(t, from, to);
                case EaseFunctions.SineEaseOutIn: return SineEaseOutIn(t, from, to);
                case EaseFunctions.ElasticEaseOut: return ElasticEaseOut(t, from, to);
                case EaseFunctions.ElasticEaseIn: return ElasticEaseIn(t, from, to);
                case EaseFunctions.ElasticEaseInOut: return ElasticEaseInOut(t, from, to);
                case EaseFunctions.ElasticEaseOutIn: return ElasticEaseOutIn(t, from, to);
                case EaseFunctions.BounceEaseOut: return BounceEaseOut(t, from, to);
                case EaseFunctions.BounceEaseIn: return BounceEaseIn(t, from, to);
                case EaseFunctions.BounceEaseInOut: return BounceEaseInOut(t, from, to);
                case EaseFunctions.BounceEaseOutIn: return BounceEaseOutIn(t, from, to);
                case EaseFunctions.BackEaseOut: return BackEaseOut(t, from, to);
                case EaseFunctions.BackEaseIn: return BackEaseIn(t, from, to);
                case EaseFunctions.BackEaseInOut: return BackEaseInOut(t, from, to);
                case EaseFunctions.BackEaseOutIn: return BackEaseOutIn(t, from, to);
            }
            // Reached only for enum values that have no case above.
            return 0;
        }
        
        public static Vector2 GetEase(EaseFunctions function, float t, Vector2 from, Vector2 to)
        {
            // Passes 0 and 1 so that formulas treating to as an amount of change, and those
            // treating it as an end point, all yield a plain factor. Back and Elastic curves can
            // push that factor past 0 or 1.
            return Utils.Helpers.VectorHelper.LerpWithOvershoot(from, to, GetEase(function, t, 0.0f, 1.0f));
        }
        
        public static Vector3 GetEase(EaseFunctions function, float t, Vector3 from, Vector3 to)
        {
            return Utils.Helpers.VectorHelper.LerpWithOvershoot(from, to, GetEase(function, t, 0.0f, 1.0f));
        }
        
        public static Quaternion GetEase(EaseFunctions function, float t, Quaternion from, Quaternion to)
        {
            return Utils.Helpers.QuaternionHelper.SlerpWithOvershoot(from, to, GetEase(function, t, 0.0f, 1.0f));
        }
        
        public static float GetPingPong(EaseFunctions function, float t, float from = 0.0f, float to = 1.0f)
        {
            // On even whole parts it reflects the curve instead of swapping endpoints:
            // f(0)+f(1)-f(frac). With Linear from 0 to 1 at t=0.25, that is 0+1-0.25=0.75, and at
            // t=1.25 it is 0.25. For curves that are not symmetric, this plays the same shape
            // mirrored in time. The vector overloads below instead swap from and to.
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(function, t - Mathf.Floor(t), from, to)) : (GetEase(function, 0.0f, from, to) + GetEase(function, 1.0f, from, to) - GetEase(function, t - Mathf.Floor(t), from, to));
        }
        
        public static Vector2 GetPingPong(EaseFunctions function, float t, Vector2 from, Vector2 to)
        {
            // The even branch reverses by swapping the endpoints, so the easing shape itself is
            // unchanged while it moves back.
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(function, t - Mathf.Floor(t), from, to)) : (GetEase(function, t - Mathf.Floor(t), to, from));
        }
        
        public static Vector3 GetPingPong(EaseFunctions function, float t, Vector3 from, Vector3 to)
        {
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(function, t - Mathf.Floor(t), from, to)) : (GetEase(function, t - Mathf.Floor(t), to, from));
        }
        
        public static Quaternion GetPingPong(EaseFunctions function, float t, Quaternion from, Quaternion to)
        {
            return (Mathf.Floor(t) % 2 > 0.0f) ? (GetEase(function, t - Mathf.Floor(t), from, to)) : (GetEase(function, t - Mathf.Floor(t), to, from));
        }
        
        /// <summary>
        /// Returns from + to*t, so to acts as the size of the change. With from=2, to=3 and t=1 the
        /// result is 5, not 3.
        /// </summary>
        public static float Linear(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (from + to * t); }
        /// <summary>
        /// Applies the smoothstep polynomial 3t²-2t³, which has zero slope at both ends, and then
        /// lerps between from and to as true end points. At t=0.25 the factor is 0.15625.
        /// </summary>
        public static float Hermite(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (Mathf.Lerp(from, to, t * t * (3.0f - 2.0f * t))); }
        /// <summary>
        /// Mixes a sine whose frequency rises with t into a decaying (1-t)^2.2 envelope, then
        /// scales by a factor that falls to 1. At t=0 this gives 0, so the result is from. At t=1
        /// the sine term is zeroed and the factor is 1, so the result is exactly to.
        /// </summary>
        public static float Boing(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1.0f - t, 2.2f) + t) * (1.0f + (1.2f * (1.0f - t))); return (from + (to - from) * t); }
        /// <summary>
        /// Scales an oscillation that fades linearly to zero by to-from without adding from, so the
        /// result ends at 0 when t=1, whatever the range.
        /// </summary>
        public static float StationaryBounce(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to - from) * Mathf.Abs(Mathf.Sin(6.28f * (t + 1.0f) * (t + 1.0f)) * (1.0f - t)); }

        /// <summary>
        /// Returns the end point exactly at t=1, because 2^-10 is about 0.000977 and the formula
        /// alone would stop just short of from+to.
        /// </summary>
        public static float ExponentialEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t == 1.0f) ? (from + to) : (from + to * (-Mathf.Pow(2.0f, -10.0f * t) + 1.0f)); }
        /// <summary>
        /// Tests t=0 separately because 2^(10·(0-1)) is not zero, so without the test the curve
        /// would start about 0.000977·to above from.
        /// </summary>
        public static float ExponentialEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t == 0.0f) ? from : (from + to * Mathf.Pow(2.0f, 10.0f * (t - 1.0f))); }
        /// <summary>
        /// Doubles t into 0..2. The first half eases in up to from+to/2, and the second half
        /// subtracts 1 and eases out over the remaining half of to. The end points are returned
        /// directly so that they are exact.
        /// </summary>
        public static float ExponentialEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if(t == 0.0f) return from; if(t == 1.0f) return (from + to); if ((t = t / 0.5f) < 1.0f) return from + to / 2.0f * Mathf.Pow(2.0f, 10.0f * (t - 1.0f)); return from + to / 2.0f * (-Mathf.Pow(2.0f, -10.0f * (t = t - 1.0f)) + 2.0f); }
        /// <summary>
        /// Plays the Out curve over the first half, covering to/2, then the In curve from the
        /// midpoint from+to/2 over the second half. Doubling and shifting t keeps each half in
        /// 0..1. The other OutIn methods follow the same pattern.
        /// </summary>
        public static float ExponentialEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (ExponentialEaseOut(t * 2.0f, from, to / 2.0f)) : (ExponentialEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }
   
        /// <summary>
        /// Shifts t to t-1 so that the quarter circle sqrt(1-(t-1)²) rises quickly and flattens at
        /// the end. At t=0.5 the factor is about 0.866.
        /// </summary>
        public static float CircularEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * Mathf.Sqrt(1.0f - (t = t - 1.0f) * t) + from); }
        public static float CircularEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (-to * (Mathf.Sqrt(1.0f - t * t) - 1.0f) + from); }
        /// <summary>
        /// In the second half t is shifted by 2, not 1, because it was already doubled into 1..2.
        /// The term sqrt(1-(t-2)²) then runs from 0 up to 1 as t reaches 2.
        /// </summary>
        public static float CircularEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if((t = t / 0.5f) < 1.0f) return (-to / 2.0f * (Mathf.Sqrt(1.0f - t * t) - 1.0f) + from); return (to / 2.0f * (Mathf.Sqrt(1.0f - (t = t - 2.0f) * t) + 1.0f) + from); }
        public static float CircularEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (CircularEaseOut(t * 2.0f, from, to / 2.0f)) : (CircularEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }
        
        /// <summary>
        /// Rewritten, -t(t-2) is 2t-t², which starts with slope 2 and ends flat. At t=0.5 the
        /// factor is 0.75.
        /// </summary>
        public static float QuadraticEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (-to * t * (t - 2.0f) + from); }
        public static float QuadraticEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * t * t + from); }
        /// <summary>
        /// The second half uses -((t-1)(t-3)-1)/2 once t is in 1..2. This gives 0.5 at the midpoint
        /// and 1 at t=2, so it joins the first half without a jump.
        /// </summary>
        public static float QuadraticEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if((t = t / 0.5f) < 1.0f) return (to / 2.0f * t * t + from); return (-to / 2.0f * ((t = t - 1.0f) * (t - 2.0f) - 1.0f) + from); }
        /// <summary>
        /// At t=0.75 the second branch runs QuadraticEaseIn(0.5, from+to/2, to/2), which gives from
        /// + 0.625·to.
        /// </summary>
        public static float QuadraticEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (QuadraticEaseOut(t * 2.0f, from, to / 2.0f)) : (QuadraticEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }

        public static float SineEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * Mathf.Sin(t * (Mathf.PI / 2.0f)) + from); }
        /// <summary>
        /// Adding to back offsets -cos, so the curve gives from at t=0 and from+to at t=1.
        /// </summary>
        public static float SineEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (-to * Mathf.Cos(t * (Mathf.PI / 2.0f)) + to + from); }
        /// <summary>
        /// The two halves meet at from+to/2: the first uses a half cosine and the second a half
        /// sine, after t is shifted from 1..2 back to 0..1.
        /// </summary>
        public static float SineEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if((t = t / 0.5f) < 1.0f) return (-to / 2.0f * (Mathf.Cos(Mathf.PI * t / 2.0f) - 1.0f) + from); return (to / 2.0f * (Mathf.Sin(Mathf.PI * (t = t - 1.0f) / 2.0f) + 1.0f) + from); }
        public static float SineEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (SineEaseOut(t * 2.0f, from, to / 2.0f)) : (SineEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }

        /// <summary>
        /// With t shifted by 1, the cube is negative until the end, so (t-1)³+1 rises from 0 to 1
        /// and flattens.
        /// </summary>
        public static float CubicEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * ((t = t - 1.0f) * t * t + 1.0f) + from); }
        public static float CubicEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * t * t * t + from); }
        /// <summary>
        /// Once t is in 1..2, it is shifted by 2 so that (t-2)³+2 runs from 1 to 2. Halving to then
        /// maps that onto the upper half of the range.
        /// </summary>
        public static float CubicEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if((t = t / 0.5f) < 1.0f) return (to / 2.0f * t * t * t + from); return (to / 2.0f * ((t = t - 2.0f) * t * t + 2.0f) + from); }
        public static float CubicEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (CubicEaseOut(t * 2.0f, from, to / 2.0f)) : (CubicEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }
        
        /// <summary>
        /// An even power stays positive, so it is negated: 1-(t-1)⁴ still rises from 0 to 1.
        /// </summary>
        public static float QuarticEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (-to * ((t = t - 1.0f) * t * t * t - 1.0f) + from); }
        public static float QuarticEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * t * t * t * t + from); }
        /// <summary>
        /// The fourth power keeps its sign, so the second half is negated, -((t-2)⁴-2), to climb
        /// from 1 to 2.
        /// </summary>
        public static float QuarticEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if((t = t / 0.5f) < 1.0f) return (to / 2.0f * t * t * t * t + from); return (-to / 2.0f * ((t = t - 2.0f) * t * t * t - 2.0f) + from); }
        public static float QuarticEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (QuarticEaseOut(t * 2.0f, from, to / 2.0f)) : (QuarticEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }
        
        /// <summary>
        /// This matches the cubic pattern, because the odd fifth power keeps the sign of t-1.
        /// </summary>
        public static float QuinticEaseOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * ((t = t - 1.0f) * t * t * t * t + 1.0f) + from); }
        public static float QuinticEaseIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (to * t * t * t * t * t + from); }
        public static float QuinticEaseInOut(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); if((t = t / 0.5f) < 1.0f) return (to / 2.0f * t * t * t * t * t + from); return (to / 2.0f * ((t = t - 2.0f) * t * t * t * t + 2.0f) + from); }
        public static float QuinticEaseOutIn(float t, float from = 0.0f, float to = 1.0f) { t = Mathf.Clamp(t, 0.0f, 1.0f); return (t < 0.5f) ? (QuinticEaseOut(t * 2.0f, from, to / 2.0f)) : (QuinticEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f)); }
        
        /// <summary>
        /// Returns the exact end point at t=1, because the decaying term 2^-10t is never quite
        /// zero.
        /// </summary>
        public static float ElasticEaseOut(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            if (t == 1.0f) return (from + to);
            // p is the oscillation period in units of t. s=p/4 shifts the phase so that the sine
            // equals -1 at t=0, and the result then starts at exactly from: to·1·(-1)+to+from.
            float p = 0.3f;
            float s = p / 4.0f;
            return (to * (float)Mathf.Pow(2, -10 * t) * (float)Mathf.Sin((t - s) * (2 * Mathf.PI) / p) + to + from);
        }
        
        public static float ElasticEaseIn(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            if (t == 1.0f) return (from + to);
            float p = 0.3f;
            float s = p / 4.0f;
            // Shifts t into -1..0, so 2^(10t) grows toward 1 and the swings get larger as the end
            // nears. The result is negated and not offset by to, so the curve settles around from
            // until the last moment.
            return -(to * Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t - s) * (2 * Mathf.PI) / p)) + from;
        }

        public static float ElasticEaseInOut(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // Dividing first lets the end test compare the doubled t with 2.
            if ((t /= 0.5f) == 2.0f) return (from + to);
            // Uses a longer period of 0.45 than the single-sided versions, because each half
            // covers only half of the range.
            float p = 0.45f;
            float s = p / 4.0f;
            // For the first half, t is moved into -1..0 and the growing oscillation is scaled by
            // 0.5, so it approaches from+to/2 by the midpoint.
            if (t < 1.0f) return -0.5f * (to * Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t - s) * (2 * Mathf.PI) / p)) + from;
            // The second half moves t into 0..1 and mirrors ElasticEaseOut at half amplitude,
            // settling at from+to.
            return (to * Mathf.Pow(2, -10 * (t -= 1)) * Mathf.Sin((t - s) * (2 * Mathf.PI) / p) * 0.5f + to + from);
        }
        
        public static float ElasticEaseOutIn(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // Each half reaches its own exact-end shortcut when the doubled or shifted t hits 1.
            return (t < 0.5f) ? (ElasticEaseOut(t * 2.0f, from, to / 2.0f)) : (ElasticEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f));
        }
        
        /// <summary>
        /// Builds a main parabola and three smaller ones. 7.5625 is 2.75², so the first arc reaches
        /// exactly 1 at t=1/2.75, about 0.364.
        /// </summary>
        public static float BounceEaseOut(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            if (t < (1 / 2.75f))
            {
                return (to * (7.5625f * t * t) + from);
            }
            else if (t < (2 / 2.75f))
            {
                return (to * (7.5625f * (t -= (1.5f / 2.75f)) * t + 0.75f) + from);
            }
            else if (t < (2.5f / 2.75f))
            {
                return (to * (7.5625f * (t -= (2.25f / 2.75f)) * t + 0.9375f) + from);
            }
            else
            {
                // The last arc ends at t=1 with (1-0.9545)² ·7.5625+0.984375, which is about 1.
                return (to * (7.5625f * (t -= (2.625f / 2.75f)) * t + 0.984375f) + from);
            }
        }
        
        public static float BounceEaseIn(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // Mirrors BounceEaseOut in both time and value, so the bounces happen near the start.
            // BounceEaseOut is called with a start of 0, and from is added once at the end.
            return (to - BounceEaseOut(1.0f - t, 0, to) + from);
        }
        
        public static float BounceEaseInOut(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // The first half doubles t and halves the output of BounceEaseIn, reaching from+to/2
            // at the midpoint.
            if (t < 0.5f) return (BounceEaseIn(t * 2.0f, 0.0f, to) * 0.5f + from);
            // The second half adds to/2 under a halved BounceEaseOut, so it continues from the
            // midpoint to from+to.
            return (BounceEaseOut(t * 2.0f - 1.0f, 0, to) * 0.5f + to * 0.5f + from);
        }
        
        public static float BounceEaseOutIn(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // Unlike BounceEaseInOut, this passes from and to/2 into the callees, so each half
            // adds its own start value.
            return (t < 0.5f) ? (BounceEaseOut(t * 2.0f, from, to / 2.0f)) : (BounceEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f));
        }
        
        public static float BackEaseOut(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // s controls how far the curve overshoots. A larger s gives a bigger swing past the
            // end.
            float s = 1.70158f;
            // With t shifted to t-1, the cubic term goes above 1 before settling. For example, at
            // t=0.8 the factor is about 1.03, so the value passes to before returning.
            return (to * ((t = t - 1.0f) * t * ((s + 1.0f) * t + s) + 1.0f) + from);
        }
        
        public static float BackEaseIn(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            float s = 1.70158f;
            // (s+1)t - s is negative for t below s/(s+1), about 0.63, so the value first dips
            // below from before rising.
            return to * t * t * ((s + 1.0f) * t - s) + from;
        }

        public static float BackEaseInOut(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            float s = 1.70158f;
            // s is scaled by 1.525 inside the expression, about 2.595. Because each branch returns
            // right away, the scaling happens only once per call.
            if ((t /= 0.5f) < 1.0f) return to / 2.0f * (t * t * (((s *= (1.525f)) + 1.0f) * t - s)) + from;
            // For doubled t in 1..2, the shift by 2 puts the overshoot just before the end, and
            // the +2 then halved gives from+to at t=2.
            return to / 2.0f * ((t -= 2.0f) * t * (((s *= (1.525f)) + 1.0f) * t + s) + 2.0f) + from;
        }
        
        public static float BackEaseOutIn(float t, float from = 0.0f, float to = 1.0f)
        {
            t = Mathf.Clamp(t, 0.0f, 1.0f);
            // The first half overshoots past from+to/2 and the second half dips below it, so the
            // middle of the curve swings in both directions.
            return (t < 0.5f) ? (BackEaseOut(t * 2.0f, from, to / 2.0f)) : (BackEaseIn(t * 2.0f - 1.0f, from + to / 2.0f, to / 2.0f));
        }
        #endregion
    }
}
