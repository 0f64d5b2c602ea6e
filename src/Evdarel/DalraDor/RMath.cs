using System;
using UnityEngine;

namespace Evdarel.DalraDor
{
    public static class RMath
    {
        /// <summary>
        /// Uniform in [-1, 1]: Random.value in [0, 1] is shifted to [-0.5, 0.5] and doubled. Each
        /// read draws a new value.
        /// </summary>
        public static float NegPosRandom => 2f * (UnityEngine.Random.value - 0.5f);

        /// <summary>
        /// signed angle around the y axis
        /// </summary>
        public static float SignedAngle(Quaternion current, Quaternion target)
        {
            // Only the forward vectors are compared, so roll about the forward axis has no effect
            // on the result.
            var currentDir = current * Vector3.forward;
            var targetDir = target * Vector3.forward;
            // ignore x and z by using up vector
            return Vector3.SignedAngle(currentDir, targetDir, Vector3.up);
        }

        /// <summary>
        /// Returns a random rotation that is a maximum angle off from the origin facing. Useful for turret
        /// scatter, for example. Position is untouched.
        /// </summary>
        public static Quaternion RandomRotation(float maxAngle) => Quaternion.Euler(0, NegPosRandom * maxAngle, 0);

        /// <summary>
        /// Returns a random point on the unit circle (sphere is probably better, but we don't need one at the
        /// moment)
        /// </summary>
        public static Vector2 RandomOnUnitCircle()
        {
            // The angle spans 0..PI, so the point always lies on the upper half of the circle (sin
            // >= 0).
            var angle = UnityEngine.Random.value * Mathf.PI;
            // The Vector3 built here converts implicitly to the Vector2 return type, dropping z.
            return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
        }

        public static Vector2 Abs(this Vector2 vec) => new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y));

        /// <summary>
        /// assumes a y = 0 plane (X-Z), so this is only useful if your player is flying on the y = 0 plane
        /// </summary>
        public static Rect CalculateProjectionScreenRect(Camera cam, float distanceFromCamera)
        {
            var result = new Rect();

            // 1) visible height/ width in world units at the given z-distance from the camera
            float halfFovRad = cam.fieldOfView * 0.5f * Mathf.Deg2Rad;
            // Vertical extent of the frustum at that distance, e.g. fov 60 and distance 10 gives
            // 2*10*tan(30°) ≈ 11.55.
            float height = 2f * distanceFromCamera * Mathf.Tan(halfFovRad); // vertical size
            // aspect is width/height, so 11.55 at 16:9 gives ≈ 20.53.
            float width = height * cam.aspect; // horizontal size

            // 2) which point on the z plane is exactly in the centre of the screen?
            var centre = cam.ViewportToWorldPoint(new Vector3(.5f, .5f, distanceFromCamera));

            result.width = width;
            result.height = height;
            // Setting center after width and height keeps the size and moves the position so the
            // rect is centred here.
            result.center = centre.To2DXZ();

            return result;
        }
        
        /// <summary>
        /// This predicts where the source object must move so it can collide with the target, if the 2 objects move
        /// in straight lines. Useful for predicting hit location for projectiles with curved trajs over short
        /// ranges, or anything you need to aim and hit on a straight line.
        /// </summary>
        /// <param name="sourcePos">the worldspace position of your bullet or projectile or object needing to aim</param>
        /// <param name="sourceSpeed">the speed of your object that can collide with the target.</param>
        /// <param name="targetPos">the worldspace position of your target</param>
        /// <param name="targetVel">the velocity of your target</param>
        /// <param name="interceptDir">the direction needing to go so you hit the target</param>
        /// <returns>true if it can hit, false if it's impossible to hit</returns>
        public static bool PredictIntercept(Vector3 sourcePos, float sourceSpeed, Vector3 targetPos,
                                            Vector3 targetVel, out Vector3 interceptDir)
        {
            // default out-param – “no valid solution”
            interceptDir = sourcePos;

            // ---- quick outs -------------------------------------------------------
            if (sourceSpeed <= 0f) return false; // source can’t move → impossible

            // Unnormalised offset d; the quadratic below needs its real length.
            Vector3 toTargetOffset = targetPos - sourcePos;
            Vector3 toTarget = toTargetOffset.normalized;
            // Default heading, also returned as-is when the target is nearly still (speed below
            // 0.1).
            interceptDir     = toTarget; // if they never meet fly straight

            // If the target is basically stationary, any normalised dir works
            if (targetVel.sqrMagnitude < 0.01f) return true;

            // Only reached when the target speed is at least 0.1.
            float targetSpeed = targetVel.magnitude;

            // Target moving straight away & we’re not fast enough to catch them
            if (targetSpeed >= sourceSpeed && Vector3.Dot(toTarget, targetVel.normalized) > 0f)
                return false; // ← impossible

            // ---- build the quadratic ---------------------------------------------
            // position of intercept at time t:
            //   target(t) = targetPos + targetVel * t
            // source(t) = sourcePos + interceptDir * (sourceSpeed * t)
            //
            // Setting source(t) == target(t) gives:
            //   (|tv|² − s²)·t² + 2·(d·tv)·t + |d|² = 0
            // where d = targetPos − sourcePos,  s = sourceSpeed

            float vCrossV = Vector3.Dot(targetVel, targetVel) - sourceSpeed * sourceSpeed;

            // ---------------------------------------------------------------------
            // EDGE-CASE CHECK 1 – “equal speeds but potentially NOT head-on”
            // ---------------------------------------------------------------------
            // When |vT| == sourceSpeed the quadratic term (a) collapses to 0 and the
            // equation becomes linear --- we can’t divide by zero
            // 
            // This mostly happens with bullets firing at objects moving towards them at the same speed. This can
            // both lead to unrealistically high firing arc timing and/or collision errors. 
            //
            // Instead of hitting the target itself we now deliberately aim at a
            // mirrored point that guarantees an eventual collision when the bullet
            // and the target end up on the same ray later on.
            //
            // This is also how spaceships usually do it on collision courses.
            //
            //              /\\\
            //      ---->  / --- bullet
            //      ==--  /  --- ---> target
            //        --\\\  -----
            if (Mathf.Abs(targetVel.sqrMagnitude - sourceSpeed * sourceSpeed) <= 0.01f)
            {
                // Near-equal speeds (|vT|² within 0.01 of s²) take this branch before the epsilon
                // check below, so that check only catches what this one misses.
                var reflect = Vector3.Reflect(targetVel, toTarget);
                interceptDir = reflect.normalized;
                return true;
            }

            // If |vT|² == s², the quadratic term (a) becomes 0 ⇒ not a quadratic at all.
            // Bail out rather than divide by 0 (or add ugly epsilons everywhere).
            if (Mathf.Abs(vCrossV) <= Mathf.Epsilon)
                return false;

            // Uses d, not the normalised toTarget, so b and c scale consistently with a.
            float b = 2f * Vector3.Dot(targetVel, toTargetOffset);
            float c = toTargetOffset.sqrMagnitude;

            // discriminant
            float disc = b * b - 4f * vCrossV * c;
            // A negative discriminant means the paths never meet at any real time.
            if (disc < 0f) return false; // no real solutions → impossible

            disc =  Mathf.Sqrt(disc);
            // Non-zero here because near-zero a was rejected above.
            float denom = 2f * vCrossV;
            float t1 = (-b + disc) / denom;
            // With a < 0 (source faster) the roots have opposite signs, so one positive time
            // exists whenever c > 0.
            float t2 = (-b - disc) / denom;

            // take the first root unless it is negative, otherwise the second one
            float t = t1;
            // A negative time would mean a meeting in the past, which cannot be aimed at.
            if (t < 0f)
            {
                if (t2 < 0f) return false; // no positive times
                t = t2;
            }

            // ---- impact point → heading ------------------------------------------
            Vector3 impactPoint = targetPos + targetVel * t;
            // Heading from the source to where the target will be at time t, e.g. t = 2 with
            // velocity (1,0,0) aims 2 units ahead of the target.
            interceptDir        = (impactPoint - sourcePos).normalized;
            return true;
        }
    }
}
