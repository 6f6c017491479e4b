// A plain stand-in for the Unity engine, which these machines lack: the math types that the game's
// scripts and the start program call, with System.Numerics doing the vector and rotation work.
using System;
using System.Linq;
using N = System.Numerics;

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

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);
        public static readonly Vector3 right = new Vector3(1, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal N.Vector3 n => new N.Vector3(this.x, this.y, this.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.n * f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public override string ToString() => $"({this.x:F3}, {this.y:F3}, {this.z:F3})";
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        internal Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W)
        {
        }

        internal N.Quaternion n => new N.Quaternion(this.x, this.y, this.z, this.w);

        /// <summary>
        /// Degrees about z, then x, then y, as the engine applies them.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion Inverse(Quaternion q) => new Quaternion(N.Quaternion.Inverse(q.n));
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.n, b.n, Mathf.Clamp01(t)));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.n * b.n);
        public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(N.Vector3.Transform(v.n, q.n));
        public override string ToString() => $"({this.x:F3}, {this.y:F3}, {this.z:F3}, {this.w:F3})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"RGBA({this.r:F3}, {this.g:F3}, {this.b:F3}, {this.a:F3})";
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = new Vector3(N.Vector3.Normalize(direction.n));
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180f;

        private static readonly System.Random seeded = new System.Random(0);
        private static readonly int[] permutation = Enumerable.Range(0, 256).OrderBy(i => seeded.Next()).ToArray();

        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>
        /// Gradient noise on a unit grid: smooth, about 0..1, and the same for the same point.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)MathF.Floor(x), yi = (int)MathF.Floor(y);
            float fx = x - xi, fy = y - yi;
            float Corner(int cx, int cy)
            {
                var hash = permutation[(permutation[(xi + cx) & 255] + yi + cy) & 255];
                return ((hash & 1) == 0 ? fx - cx : cx - fx) + ((hash & 2) == 0 ? fy - cy : cy - fy);
            }
            float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
            var bottom = Lerp(Corner(0, 0), Corner(1, 0), Fade(fx));
            var top = Lerp(Corner(0, 1), Corner(1, 1), Fade(fx));
            // Unity's own noise can come out slightly below 0 or above 1, while this stub clamps
            // it to 0..1.
            return Clamp01(0.5f + 0.5f * Lerp(bottom, top, Fade(fy)));
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble never reaches 1, whereas Unity's Random.value can return 1, its range being
        /// inclusive.
        /// </summary>
        public static float value => (float)random.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// Straight lines between the keys, held at the first and last key's value outside them.
        /// </summary>
        public float Evaluate(float time)
        {
            var next = Array.FindIndex(this.keys, k => k.time >= time);
            if (next <= 0)
            {
                return next == 0 ? this.keys[0].value : this.keys[^1].value;
            }
            var a = this.keys[next - 1];
            var b = this.keys[next];
            // Here keys join by straight lines; Unity interpolates with the keys' tangents, which
            // the two-argument Keyframe constructor sets flat, so Unity's curve eases into and out
            // of each key.
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }
}
