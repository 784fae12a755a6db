// Stand-in for the Unity engine's Random: real maths, as the game's rules depend on it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object gate = new object();
        private static int currentSeed = Environment.TickCount;
        private static System.Random rng = new System.Random(currentSeed);

        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            lock (gate)
            {
                currentSeed = seed;
                rng = new System.Random(seed);
            }
        }

        private static double NextDouble()
        {
            lock (gate)
            {
                return rng.NextDouble();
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = NextDouble() * 2.0 - 1.0;
                double angle = NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(NextDouble(), 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get
            {
                double u1 = NextDouble(), u2 = NextDouble() * 2.0 * Math.PI, u3 = NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
