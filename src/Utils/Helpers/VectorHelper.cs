using System;

using Util = CydaNix.Util;

using UnityEngine;

namespace Utils.Helpers
{
    public abstract class VectorHelper
    {
        // ################################
        // ########## RANDOM ##############
        
        /// <summary>
        /// Returns a Vector2 with random elements between one and zero.
        /// </summary>
        public static Vector2 RandomVector2()
        {
            return new Vector2((float)Util.RealRandom.NextDouble(), (float)Util.RealRandom.NextDouble());
        }

        /// <summary>
        /// Returns a random vector range in between the given two vectors.
        /// </summary>
        public static Vector2 RandomRangeVector2(Vector2 v1, Vector2 v2)
        {
            return new Vector2(Util.RealRandom.Next(v1.x, v2.x), Util.RealRandom.Next(v1.y, v2.y));
        }

        /// <summary>
        /// Returns a random vector range in between the given bounds.
        /// </summary>
        public static Vector2 RandomRangeVector2(Bounds b)
        {
            Vector3 minVector = b.min;
            return new Vector2(Util.RealRandom.Next(minVector.x, b.max.x), Util.RealRandom.Next(b.min.y, b.max.y));
        }

        /// <summary>
        /// Returns a Vector3 with random elements between one and zero.
        /// </summary>
        public static Vector3 RandomVector3()
        {
            return new Vector3((float)Util.RealRandom.NextDouble(), (float)Util.RealRandom.NextDouble(), (float)Util.RealRandom.NextDouble());
        }

        /// <summary>
        /// Returns a random vector range in between the given two vectors.
        /// </summary>
        public static Vector3 RandomRangeVector3(Vector3 v1, Vector3 v2)
        {
            return new Vector3(Util.RealRandom.Next(v1.x, v2.x), Util.RealRandom.Next(v1.y, v2.y), Util.RealRandom.Next(v1.z, v2.z));
        }

        /// <summary>
        /// Returns a random vector range in between the given bounds.
        /// </summary>
        public static Vector3 RandomRangeVector3(Bounds b)
        {
            Vector3 minVector = b.min;
            return new Vector3(Util.RealRandom.Next(minVector.x, b.max.x), Util.RealRandom.Next(minVector.y, b.max.y), Util.RealRandom.Next(minVector.z, b.max.z));
        }


        // ###################################
        // ########## COORDINATE CONVERSIONS #

        /// <summary>
        /// Converts a spherical coordinate into cartesian space.
        /// </summary>
        public static void SphericalToCartesian(float radius, float polar, float elevation, out Vector3 cartesian)
        {
            // Angles are in radians. Polar runs in the XZ plane from +X toward +Z, and elevation
            // runs up from that plane: radius 2, polar 0, elevation π/2 gives about (0,2,0).
            float a = radius * Mathf.Cos(elevation);
            cartesian.x = a * Mathf.Cos(polar);
            cartesian.y = radius * Mathf.Sin(elevation);
            cartesian.z = a * Mathf.Sin(polar);
        }

        /// <summary>
        /// Converts a spherical coordinate into a cartesian vector.
        /// </summary>
        public static Vector3 SphericalToCartesian(float radius, float polar, float elevation)
        {
            float a = radius * Mathf.Cos(elevation);
            Vector3 cartesian;
            cartesian = Vector3.zero;
            cartesian.x = a * Mathf.Cos(polar);
            cartesian.y = radius * Mathf.Sin(elevation);
            cartesian.z = a * Mathf.Sin(polar);
            return cartesian;
        }

        /// <summary>
        /// Converts a cartesian coordinate into a spherical vector.
        /// </summary>
        public static void CartesianToSpherical(Vector3 cartesian, out float radius, out float polar, out float elevation)
        {
            // This avoids dividing z by zero; Atan then returns about ±π/2.
            if (cartesian.x == 0)
                cartesian.x = Mathf.Epsilon;
            radius = Mathf.Sqrt(cartesian.x * cartesian.x + cartesian.y * cartesian.y + cartesian.z * cartesian.z);
            polar = Mathf.Atan(cartesian.z / cartesian.x);
            // Atan only covers (-π/2, π/2), so points with negative x are moved to the other half.
            // (-1,0,0) gives 0 + π. Polar therefore lies in (-π/2, 3π/2).
            if (cartesian.x < 0)
                polar += Mathf.PI;
            elevation = Mathf.Asin(cartesian.y / radius);
        }

        /// <summary>
        /// Converts a polar coordinate into a cartesian coordinate.
        /// </summary>
        public static void PolarToCartesian(float radius, float angle, out Vector2 cartesian)
        {
            cartesian.x = radius * Mathf.Cos(angle);
            cartesian.y = radius * Mathf.Sin(angle);
        }

        /// <summary>
        /// Converts a polar coordinate into a cartesian coordinate.
        /// </summary>
        public static Vector2 PolarToCartesian(float radius, float angle)
        {
            Vector2 cartesian = Vector2.zero;
            cartesian.x = radius * Mathf.Cos(angle);
            cartesian.y = radius * Mathf.Sin(angle);
            return cartesian;
        }

        /// <summary>
        /// Converts a cartesian coordinage into a polar one.
        /// </summary>
        public static void CartesianToPolar(Vector2 cartesian, out float radius, out float angle)
        {
            radius = Mathf.Sqrt(cartesian.x * cartesian.x + cartesian.y * cartesian.y);
            // With x at zero, float division gives ±infinity and Atan returns ±π/2. At the origin
            // it gives NaN.
            angle = Mathf.Atan(cartesian.y / cartesian.x);
            if (cartesian.x < 0)
                angle += Mathf.PI;
            if (cartesian.y < 0 && cartesian.x >= 0)
                angle += 2 * Mathf.PI;
        }

        /// <summary>
        /// Converts an isometric coordinate into a planar one.
        /// </summary>
        public static Vector2 IsometricToPlanar(Vector2 isometric, float tileWidth = 2, float tileHeight = 1)
        {
            Vector2 planar = Vector2.zero;
            // With default tiles, iso (1,0) becomes planar (-1, 0.5).
            planar.x = (isometric.y - isometric.x) * tileWidth / 2;
            planar.y = (isometric.y + isometric.x) * tileHeight / 2;
            return planar;
        }

        /// <summary>
        /// Converts a planar coordinate into an isometric one.
        /// </summary>
        public static Vector2 PlanarToIso(Vector2 planar, float tileWidth = 2, float tileHeight = 1)
        {
            Vector2 iso = Vector2.zero;
            // With the default tile size this reverses IsometricToPlanar: planar (-1, 0.5) gives
            // iso (1,0) again.
            iso.x = (planar.y / tileHeight) - (planar.x / tileWidth);
            iso.y = (planar.y / tileHeight) + (planar.x / tileWidth);
            return iso;
        }

        /// <summary>
        /// Calculates the isometric depth from an isometric tile position.
        /// </summary>
        public static float IsoDepth(float y)
        {
            // Negates y, so a higher position gives a smaller depth.
            return -y;
        }

        /// <summary>
        /// Calculates the isometric depth based on the given planar position.
        /// </summary>
        public static float IsoDepth(Vector2 planar)
        {
            return IsoDepth(planar.y);
        }

        /// <summary>
        /// Performs an overshot lerp between two coordinates.
        /// </summary>
        public static Vector2 LerpWithOvershoot(Vector2 from, Vector2 to, float t)
        {
            // t is not clamped, so values past 1 overshoot the target and negative values go
            // behind the start. From 0 to 10 with t 1.5 gives 15. Equal points return from,
            // because normalizing zero gives zero.
            return from + (to - from).normalized * Vector2.Distance(from, to) * t;
        }

        /// <summary>
        /// Performs an overshot lerp between two coordinates.
        /// </summary>
        public static Vector3 LerpWithOvershoot(Vector3 from, Vector3 to, float t)
        {
            return from + (to - from).normalized * Vector3.Distance(from, to) * t;
        }

        /// <summary>
        /// Returns the closest point to a line from a given point.
        /// </summary>
        public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            Vector3 lineDirection = Vector3.Normalize(lineEnd - lineStart);
            // The divisor is the squared length of a unit vector, so it is 1. The line is
            // unbounded: segment (0,0,0) to (2,0,0) with point (5,1,0) gives (5,0,0).
            float closestPoint = Vector3.Dot((point - lineStart), lineDirection) / Vector3.Dot(lineDirection, lineDirection);
            return lineStart + closestPoint * lineDirection;
        }

        /// <summary>
        /// Returns the closest point to a line from a given point, limits the point to the start and end points of the line.
        /// </summary>
        public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            Vector3 lineDirection = (lineEnd - lineStart);
            var lengthVector = Vector3.Normalize(lineDirection);
            float closestPoint = Vector3.Dot((point - lineStart), lengthVector) / Vector3.Dot(lengthVector, lengthVector);
            // The distance along the line is clamped to the segment length. The same example gives
            // (2,0,0), and point (-1,1,0) gives (0,0,0).
            return lineStart + Mathf.Clamp(closestPoint, 0.0f, Vector3.Magnitude(lineDirection)) * lengthVector;
        }

        /// <summary>
        /// Performs an offset transformation from given offset vector to defined transform.
        /// </summary>
        public static Vector3 OffsetToTransform(Transform transform, Vector3 offset)
        {
            // The offset is applied along the transform's unit axes, so its scale does not stretch
            // the offset.
            return transform.position + transform.right * offset.x + transform.up * offset.y + transform.forward * offset.z;
        }
    }
}
