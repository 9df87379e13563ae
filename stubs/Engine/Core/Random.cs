// Stand-in for Unity's Random: one shared generator, seeded from UNITY_SEED when set.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        internal static void Reset()
        {
            int seed;
            if (int.TryParse(Environment.GetEnvironmentVariable("UNITY_SEED"), out seed)) s_Rng = new System.Random(seed);
        }

        public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
    }
}
