// Part of the headless Unity engine stand-in: the engine's global random number source.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_rng = new System.Random();

        // Restarts the sequence so runs can be repeated.
        public static void InitState(int seed)
        {
            s_rng = new System.Random(seed);
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get { return s_rng.Next(0, 16777217) / 16777216f; }
        }

        // Integer in [min, max): the upper bound is never returned. An empty range gives min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return s_rng.Next(min, max);
        }

        // Uniform point inside the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    float x = (float)(s_rng.NextDouble() * 2.0 - 1.0);
                    float y = (float)(s_rng.NextDouble() * 2.0 - 1.0);
                    float z = (float)(s_rng.NextDouble() * 2.0 - 1.0);
                    if (x * x + y * y + z * z <= 1f)
                    {
                        return new Vector3(x, y, z);
                    }
                }
            }
        }
    }
}
