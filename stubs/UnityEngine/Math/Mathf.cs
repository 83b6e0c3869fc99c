// Stand-in for the Unity engine (UnityEngine.Mathf): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Epsilon = float.Epsilon;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Min(float a, float b) => a < b ? a : b;

        public static int Min(int a, int b) => a < b ? a : b;

        public static float Max(float a, float b) => a > b ? a : b;

        public static int Max(int a, int b) => a > b ? a : b;

        public static float Abs(float f) => Math.Abs(f);

        public static float Cos(float f) => MathF.Cos(f);

        public static float Tan(float f) => MathF.Tan(f);

        /// <summary>
        /// Halfway values go to the even neighbour, as in Unity.
        /// </summary>
        public static int RoundToInt(float f) => (int)MathF.Round(f);

        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8f);
    }
}
