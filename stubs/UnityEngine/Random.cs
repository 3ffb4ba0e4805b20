// Stand-in for Unity's Random (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // In [0, 1]; a double just under 1 may round to 1f.
        public static float value { get { return (float)rng.NextDouble(); } }

        public static int Range(int min, int max)
        {
            return max > min ? min + rng.Next(max - min) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
