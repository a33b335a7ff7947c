// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. Vectors, Quaternion, Color, Mathf, Plane and Ray.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        internal static float Clamp01(float value)
        {
            return Clamp(value, 0, 1);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        internal static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        internal static Vector3 one { get { return new Vector3(1, 1, 1); } }
        internal static Vector3 up { get { return new Vector3(0, 1, 0); } }
        internal static Vector3 right { get { return new Vector3(1, 0, 0); } }
        internal static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

        /// <summary>
        /// A vector too short to have a direction gives zero.
        /// </summary>
        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }

        internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>
        /// Equal when closer than 1e-5, as Unity compares them.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")"; }
    }

    public struct Vector4
    {
        public float x, y, z, w;
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        internal static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>
        /// Degrees, applied about z, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return FromRadians(x * Mathf.Deg2Rad, y * Mathf.Deg2Rad, z * Mathf.Deg2Rad);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>
        /// The same as Euler, in radians.
        /// </summary>
        public void SetEulerAngles(float x, float y, float z)
        {
            this = FromRadians(x, y, z);
        }

        /// <summary>
        /// The Euler angles in radians, the inverse of SetEulerAngles.
        /// </summary>
        public Vector3 ToEuler()
        {
            float sinX = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
            return new Vector3((float)Math.Asin(sinX),
                (float)Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)),
                (float)Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)));
        }

        private static Quaternion FromRadians(float x, float y, float z)
        {
            Quaternion qx = new Quaternion((float)Math.Sin(x / 2), 0, 0, (float)Math.Cos(x / 2));
            Quaternion qy = new Quaternion(0, (float)Math.Sin(y / 2), 0, (float)Math.Cos(y / 2));
            Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(z / 2), (float)Math.Cos(z / 2));
            return qy * qx * qz;
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        /// <summary>
        /// Normalised linear interpolation along the shorter way, t clamped to 0..1.
        /// </summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0)
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);

            Quaternion r = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            float m = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
            return m > 0 ? new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m) : identity;
        }

        /// <summary>
        /// The rotation whose forward is the given direction and whose up is as near world up as it
        /// can be.
        /// </summary>
        internal static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 axisZ = forward.normalized;
            Vector3 axisX = Vector3.Cross(Vector3.up, axisZ).normalized;
            if (axisX.sqrMagnitude == 0)
                axisX = Vector3.right;
            Vector3 axisY = Vector3.Cross(axisZ, axisX);

            float trace = axisX.x + axisY.y + axisZ.z;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1) * 2;
                return new Quaternion((axisY.z - axisZ.y) / s, (axisZ.x - axisX.z) / s, (axisX.y - axisY.x) / s, 0.25f * s);
            }
            if (axisX.x > axisY.y && axisX.x > axisZ.z)
            {
                float s = (float)Math.Sqrt(1 + axisX.x - axisY.y - axisZ.z) * 2;
                return new Quaternion(0.25f * s, (axisY.x + axisX.y) / s, (axisZ.x + axisX.z) / s, (axisY.z - axisZ.y) / s);
            }
            if (axisY.y > axisZ.z)
            {
                float s = (float)Math.Sqrt(1 + axisY.y - axisX.x - axisZ.z) * 2;
                return new Quaternion((axisY.x + axisX.y) / s, 0.25f * s, (axisZ.y + axisY.z) / s, (axisZ.x - axisX.z) / s);
            }
            float s2 = (float)Math.Sqrt(1 + axisZ.z - axisX.x - axisY.y) * 2;
            return new Quaternion((axisZ.x + axisX.z) / s2, (axisZ.y + axisY.z) / s2, 0.25f * s2, (axisX.y - axisY.x) / s2);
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
            Vector3 axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(axis, v) * 2;
            return v + t * q.w + Vector3.Cross(axis, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        /// <summary>
        /// True when the ray meets the plane in front of its origin; enter is the distance along it.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float facing = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(facing) < 1e-6f)
            {
                enter = 0;
                return false;
            }
            enter = -(Vector3.Dot(ray.origin, normal) + distance) / facing;
            return enter > 0;
        }
    }
}
