// Stand-in for Unity: Mathf and Random.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        // Math.Round rounds halves to even, as Unity's does.
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        internal static float Abs(float f) => Math.Abs(f);
        internal static float Min(float a, float b) => Math.Min(a, b);
        internal static float Max(float a, float b) => Math.Max(a, b);
    }

    /// <summary>Range over ints excludes max, over floats includes it.</summary>
    public static class Random
    {
        static readonly System.Random sGenerator = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so this never returns 1 and Range(float) never returns its
        /// max, while Unity's Random.value includes 1.
        /// </summary>
        public static float value => (float)sGenerator.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? sGenerator.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}
