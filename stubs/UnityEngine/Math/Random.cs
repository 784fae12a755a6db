// Stand-in for the Unity engine's Random: real maths, as the game's rules depend on it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A lock guards the generator, so this stub can be called from any thread, unlike Unity's
    /// Random, which throws when called off the main thread.
    /// </summary>
    public static class Random
    {
        private static readonly object gate = new object();
        private static int currentSeed = Environment.TickCount;
        private static System.Random rng = new System.Random(currentSeed);

        public static void InitState(int seed)
        {
            lock (gate)
            {
                currentSeed = seed;
                rng = new System.Random(seed);
            }
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get
            {
                lock (gate)
                {
                    return (float)(rng.Next(0x1000001) / (double)0x1000000);
                }
            }
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            lock (gate)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
                }
                return (int)(minInclusive - (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
