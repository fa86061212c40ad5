// Stand-in for Unity's engine (UnityEngine): Mathf, Rect, Bounds, Plane, Ray, AnimationCurve, Random and Resolution doing real math; written from the game's callers.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        // Like Unity: halves round to the even neighbour.
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);
        public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
        public static float Clamp01(float value) => value < 0f ? 0f : (value > 1f ? 1f : value);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
    }

    [Serializable]
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        // Setting a min edge keeps the opposite edge where it is; setting a max edge keeps the min edge.
        [IgnoreDataMember] public float xMin { get => m_XMin; set { float xmax = xMax; m_XMin = value; m_Width = xmax - m_XMin; } }
        [IgnoreDataMember] public float yMin { get => m_YMin; set { float ymax = yMax; m_YMin = value; m_Height = ymax - m_YMin; } }
        [IgnoreDataMember] public float xMax { get => m_XMin + m_Width; set => m_Width = value - m_XMin; }
        [IgnoreDataMember] public float yMax { get => m_YMin + m_Height; set => m_Height = value - m_YMin; }

        // Works with negative width/height too, as in Unity.
        public bool Contains(Vector3 point) => Inside(point.x, xMin, xMax) && Inside(point.y, yMin, yMax);

        /// <summary>
        /// Here a reversed range counts as inside. Unity's Contains(Vector3) without its
        /// allowInverse argument instead gives false for every point when width or height is
        /// negative. For example, with x 10 and width -4, the point x 7 is inside here but outside
        /// in Unity.
        /// </summary>
        private static bool Inside(float v, float a, float b) => a <= b ? v >= a && v < b : v >= b && v < a;

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    [Serializable]
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        [IgnoreDataMember] public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        [IgnoreDataMember] public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        [IgnoreDataMember] public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = Vector3.Normalize(direction); }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = Vector3.Normalize(value); }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        // enter = distance along the ray to the plane; true only when the plane is ahead of the ray.
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

    }

    // Evaluates linearly between its keys (no tangents), holding the first/last value outside them.
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
            }
        }

        /// <summary>
        /// Unity's curve instead follows each key's in and out tangents, so between keys Unity's
        /// values differ from these straight-line ones unless the tangents make that segment
        /// straight.
        /// </summary>
        public float Evaluate(float time)
        {
            return KeyInterpolation.Evaluate(m_Keys, time, k => k.time, (k0, k1, f) => k0.value + (k1.value - k0.value) * f, 0f);
        }
    }

    // Linear between keys sorted by time, holding the first/last key outside them (Gradient, AnimationCurve).
    internal static class KeyInterpolation
    {
        public static TValue Evaluate<TKey, TValue>(TKey[] keys, float time, Func<TKey, float> timeOf, Func<TKey, TKey, float, TValue> lerp, TValue none)
        {
            int n = keys.Length;
            if (n == 0) return none;
            if (time <= timeOf(keys[0])) return lerp(keys[0], keys[0], 0f);
            if (time >= timeOf(keys[n - 1])) return lerp(keys[n - 1], keys[n - 1], 0f);
            int i = 1;
            while (time > timeOf(keys[i])) i++;
            float span = timeOf(keys[i]) - timeOf(keys[i - 1]);
            return lerp(keys[i - 1], keys[i], span > 0f ? (time - timeOf(keys[i - 1])) / span : 1f);
        }
    }

    // Deterministic: starts from seed 0 in every run; Random.InitState(seed) reseeds (the start does so from its setting).
    public static class Random
    {
        private static System.Random rng = new System.Random(0);

        /// <summary>
        /// System.Random is not the generator Unity uses, so the same seed yields a different
        /// sequence here than in Unity, and no seeded value seen here can be expected to match
        /// Unity's for that seed.
        /// </summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1], both ends included, as in Unity.
        public static float value => rng.Next(0, 16777217) / 16777216f;

        // Max excluded; returns min when max <= min.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
