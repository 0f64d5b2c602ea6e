/*
 * Vector2 helpers: counterclockwise rotation by degrees via the 2D rotation matrix, and clamping
 * length into a min–max range.
 */
using UnityEngine;

public static class Vector2Extension
{
    public static Vector2 Rotate(this Vector2 v, float degrees)
    {
        float radians = degrees * Mathf.Deg2Rad;
        float sin = Mathf.Sin(radians);
        float cos = Mathf.Cos(radians);

        float tx = v.x;
        float ty = v.y;

        return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
    }

    public static Vector2 ClampMagnitude(this Vector2 v, float minLength, float maxLength)
    {
        if (v.magnitude < minLength)
        {

            // A zero vector has no direction, so it is pushed along up: (0,0) with minLength 2
            // gives (0,2).
            if (v == Vector2.zero) v = Vector2.up;

            return v.normalized * minLength;
        }
        if (v.magnitude > maxLength)
        {
            return Vector2.ClampMagnitude(v, maxLength);
        }
        return v;
    }


}
