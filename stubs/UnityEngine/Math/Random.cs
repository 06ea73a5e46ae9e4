// Stand-in for UnityEngine's Random (engine not available here).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random _rng = new System.Random();

        // 0..1, both ends included.
        public static float value { get { return (float)(_rng.Next(0, 0x1000001) / (double)0x1000000); } }

        // min..max, both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // Uniform over the ball of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }
    }
}
