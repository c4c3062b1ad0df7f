// Stand-in for UnityEngine.Random (the engine is not rebuilt): random numbers in a range, as Unity draws them (the upper bound included for floats, excluded for ints).
namespace UnityEngine
{
    public static partial class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        /// <summary>
        /// An empty range gives its lower bound.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }
    }
}
