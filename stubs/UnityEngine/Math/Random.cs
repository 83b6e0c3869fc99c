// Stand-in for the Unity engine (UnityEngine.Random): written for this project, not Unity's code.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = new System.Random();

        /// <summary>
        /// Uniform in [0, 1], both ends included.
        /// </summary>
        public static float value => (float)(_generator.Next() / (double)(int.MaxValue - 1));

        public static void InitState(int seed) => _generator = new System.Random(seed);

        /// <summary>
        /// max is excluded; gives min when the range is empty.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : _generator.Next(min, max);

        /// <summary>
        /// Both ends included.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
