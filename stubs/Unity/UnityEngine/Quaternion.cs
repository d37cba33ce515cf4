// Stand-in for the Unity engine's Quaternion: rotations with Euler angles in degrees, applied z, then x, then y.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            var half = degrees * Mathf.Deg2Rad * 0.5f;
            var s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries of this (normalized) quaternion, decomposed as Ry * Rx * Rz.
                var n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
                if (n == 0) return Vector3.zero;
                float qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                var m12 = 2 * (qy * qz - qw * qx);
                var m02 = 2 * (qx * qz + qw * qy);
                var m22 = 1 - 2 * (qx * qx + qy * qy);
                var m10 = 2 * (qx * qy + qw * qz);
                var m11 = 1 - 2 * (qx * qx + qz * qz);
                float ex, ey, ez;
                ex = (float)Math.Asin(Mathf.Clamp(-m12, -1, 1));
                if (Math.Abs(m12) < 0.9999f)
                {
                    ey = (float)Math.Atan2(m02, m22);
                    ez = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    var m00 = 1 - 2 * (qy * qy + qz * qz);
                    var m20 = 2 * (qx * qz - qw * qy);
                    ey = (float)Math.Atan2(-m20, m00);
                    ez = 0;
                }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
            set { this = Euler(value); }
        }

        static float Degrees(float radians)
        {
            var d = radians * Mathf.Rad2Deg % 360f;
            return d < 0 ? d + 360f : d + 0f;
        }

        /// <summary>
        /// Inverse is internal in this stub, so client code cannot call it, whereas Unity's
        /// Quaternion.Inverse is public.
        /// </summary>
        internal static Quaternion Inverse(Quaternion q)
        {
            var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        /// <summary>
        /// Unity's == counts two rotations as equal when their dot product is within a small
        /// tolerance of 1; this stub's == compares all four components exactly, like Equals, so
        /// values that differ only by float rounding are unequal here.
        /// </summary>
        public static bool operator ==(Quaternion a, Quaternion b) { return a.Equals(b); }
        public static bool operator !=(Quaternion a, Quaternion b) { return !a.Equals(b); }

        public bool Equals(Quaternion o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w); }
        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
        public override string ToString() { return $"({x:F1}, {y:F1}, {z:F1}, {w:F1})"; }
    }
}
