// Stand-in for the Unity engine (UnityEngine.Random): written for this project, not Unity's code.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = new System.Random();

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(_generator.Next() / (double)(int.MaxValue - 1)); }
        }

        public static void InitState(int seed)
        {
            _generator = new System.Random(seed);
        }

        // max is excluded; gives min when the range is empty.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return _generator.Next(min, max);
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
