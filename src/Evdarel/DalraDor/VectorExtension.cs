/*
 * Moves vectors between 3D and 2D by keeping two of the three axes, and back by placing the two
 * components on that plane with the third axis set to zero or a given value.
 */
using UnityEngine;

namespace Evdarel.DalraDor
{
    public static class VectorExtension
    {
        public static Vector2 To2DXY(this Vector3 vec) => new Vector2(vec.x, vec.y);
        public static Vector2 To2DXZ(this Vector3 vec) => new Vector2(vec.x, vec.z);
        public static Vector2 To2DYZ(this Vector3 vec) => new Vector2(vec.y, vec.z);
        public static Vector3 To3DXY(this Vector2 vec) => new Vector3(vec.x, vec.y);
        public static Vector3 To3DXY(this Vector2 vec, float z) => new Vector3(vec.x, vec.y, z);
        /// <summary>
        /// Undoes To2DXZ for points on the y = 0 plane: (3, 4) becomes (3, 0, 4).
        /// </summary>
        public static Vector3 To3DXZ(this Vector2 vec) => new Vector3(vec.x, 0, vec.y);
        public static Vector3 To3DXZ(this Vector2 vec, float y) => new Vector3(vec.x, y, vec.y);
        public static Vector3 To3DYZ(this Vector2 vec) => new Vector3(0, vec.x, vec.y);
        public static Vector3 To3DYZ(this Vector2 vec, float x) => new Vector3(x, vec.x, vec.y);
    }
}
