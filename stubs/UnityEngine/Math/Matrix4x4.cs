// Stand-in for Unity's Matrix4x4 (engine stand-in).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            this = default;
            SetColumn(0, column0);
            SetColumn(1, column1);
            SetColumn(2, column2);
            SetColumn(3, column3);
        }

        public static Matrix4x4 zero => default;

        public static Matrix4x4 identity
        {
            get
            {
                var m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        public float this[int index]
        {
            get
            {
                if ((uint)index >= 16) throw new IndexOutOfRangeException("Invalid matrix index!");
                return Unsafe.Add(ref m00, index);
            }
            set
            {
                if ((uint)index >= 16) throw new IndexOutOfRangeException("Invalid matrix index!");
                Unsafe.Add(ref m00, index) = value;
            }
        }

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        public Vector4 GetColumn(int i) => new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]);
        public Vector4 GetRow(int i) => new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
        public Vector3 GetPosition() => new Vector3(m03, m13, m23);

        public void SetColumn(int i, Vector4 c)
        {
            for (int r = 0; r < 4; r++) this[r, i] = c[r];
        }

        public void SetRow(int i, Vector4 row)
        {
            for (int c = 0; c < 4; c++) this[i, c] = row[c];
        }

        public Matrix4x4 transpose
        {
            get
            {
                var t = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++) t[r, c] = this[c, r];
                return t;
            }
        }

        public Matrix4x4 inverse
        {
            get
            {
                var a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
                    a[r, r + 4] = 1.0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    if (Math.Abs(a[p, c]) < 1e-12) return zero;
                    for (int k = 0; k < 8; k++) (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
                    double d = a[c, c];
                    for (int k = 0; k < 8; k++) a[c, k] /= d;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c || a[r, c] == 0.0) continue;
                        double f = a[r, c];
                        for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
                    }
                }
                var m = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, c + 4];
                return m;
            }
        }

        public Vector3 lossyScale => new Vector3(((Vector3)GetColumn(0)).magnitude, ((Vector3)GetColumn(1)).magnitude, ((Vector3)GetColumn(2)).magnitude);

        public Quaternion rotation
        {
            get
            {
                Vector3 s = lossyScale;
                if (s.x == 0f || s.y == 0f || s.z == 0f) return Quaternion.identity;
                return Quaternion.FromMatrix(m00 / s.x, m01 / s.y, m02 / s.z, m10 / s.x, m11 / s.y, m12 / s.z, m20 / s.x, m21 / s.y, m22 / s.z);
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var m = identity;
            m.SetColumn(0, (Vector4)(q * new Vector3(s.x, 0f, 0f)));
            m.SetColumn(1, (Vector4)(q * new Vector3(0f, s.y, 0f)));
            m.SetColumn(2, (Vector4)(q * new Vector3(0f, 0f, s.z)));
            m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
            return m;
        }

        public static Matrix4x4 Translate(Vector3 v) => TRS(v, Quaternion.identity, Vector3.one);
        public static Matrix4x4 Rotate(Quaternion q) => TRS(Vector3.zero, q, Vector3.one);
        public static Matrix4x4 Scale(Vector3 v) => TRS(Vector3.zero, Quaternion.identity, v);

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cot = 1f / Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f), d = zNear - zFar;
            var m = new Matrix4x4();
            m.m00 = cot / aspect;
            m.m11 = cot;
            m.m22 = (zFar + zNear) / d;
            m.m23 = 2f * zFar * zNear / d;
            m.m32 = -1f;
            return m;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            var m = identity;
            m.m00 = 2f / (right - left);
            m.m11 = 2f / (top - bottom);
            m.m22 = -2f / (zFar - zNear);
            m.m03 = -(right + left) / (right - left);
            m.m13 = -(top + bottom) / (top - bottom);
            m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector4 r = this * new Vector4(p.x, p.y, p.z, 1f);
            return new Vector3(r.x, r.y, r.z) / r.w;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => MultiplyVector(p) + new Vector3(m03, m13, m23);

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return m;
        }

        public static Vector4 operator *(Matrix4x4 a, Vector4 v) => new Vector4(
            Vector4.Dot(a.GetRow(0), v), Vector4.Dot(a.GetRow(1), v), Vector4.Dot(a.GetRow(2), v), Vector4.Dot(a.GetRow(3), v));

        /// <summary>
        /// Compares all sixteen floats exactly, unlike Unity, whose == compares the columns as
        /// Vector4s within a small epsilon. Equals is exact in both.
        /// </summary>
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);
        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++) if (this[i] != other[i]) return false;
            return true;
        }

        public override int GetHashCode() => HashCode.Combine(GetColumn(0), GetColumn(1), GetColumn(2), GetColumn(3));

        public override string ToString()
        {
            var c = System.Globalization.CultureInfo.InvariantCulture;
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.Append(this[r, 0].ToString("F5", c)).Append('\t').Append(this[r, 1].ToString("F5", c)).Append('\t')
                  .Append(this[r, 2].ToString("F5", c)).Append('\t').Append(this[r, 3].ToString("F5", c)).Append('\n');
            return sb.ToString();
        }
    }
}
