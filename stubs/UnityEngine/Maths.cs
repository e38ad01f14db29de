// Stand-in for the Unity engine (UnityEngine.dll): its value types and maths, as Unity defines them.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y); }
        }

        public float sqrMagnitude
        {
            get { return this.x * this.x + this.y * this.y; }
        }

        public void Normalize()
        {
            float m = this.magnitude;
            if (m > 1E-05f)
            {
                this.x /= m;
                this.y /= m;
            }
            else
            {
                this.x = 0;
                this.y = 0;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static Vector2 operator *(float d, Vector2 a)
        {
            return new Vector2(a.x * d, a.y * d);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity
        {
            get { Quaternion q = new Quaternion(); q.w = 1; return q; }
        }

        /// <summary>
        /// Rotation by z, then x, then y degrees, as Unity applies Euler angles.
        /// </summary>
        public static Quaternion Euler(Vector3 euler)
        {
            double d = Math.PI / 360.0;
            double cx = Math.Cos(euler.x * d), sx = Math.Sin(euler.x * d);
            double cy = Math.Cos(euler.y * d), sy = Math.Sin(euler.y * d);
            double cz = Math.Cos(euler.z * d), sz = Math.Sin(euler.z * d);
            Quaternion q;
            q.x = (float)(sx * cy * cz + cx * sy * sz);
            q.y = (float)(cx * sy * cz - sx * cy * sz);
            q.z = (float)(cx * cy * sz - sx * sy * cz);
            q.w = (float)(cx * cy * cz + sx * sy * sz);
            return q;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= this.x && point.x < this.x + this.width && point.y >= this.y && point.y < this.y + this.height;
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }
    }

    /// <summary>
    /// A seeded generator; the player loop seeds it afresh for each run.
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// The generator starts with seed 0, so every run gives the same numbers until InitState is
        /// called; Unity seeds its generator differently at each startup, so unseeded runs there
        /// differ.
        /// </summary>
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static float value
        {
            // NextDouble never returns 1, so this value lies in [0, 1), while Unity's Random.value
            // can also return 1.
            get { return (float)generator.NextDouble(); }
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }
    }
}
