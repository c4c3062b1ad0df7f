// Stand-in for Unity.Mathematics (ships with Unity, not served by a registry): float3 arithmetic and the xorshift random-number generator, computed as the library does.
using System;

namespace Unity.Mathematics
{
    public partial struct float3
    {
        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float b) => new float3(a.x - b, a.y - b, a.z - b);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
    }

    /// <summary>
    /// A xorshift32 generator; a seed of zero is not allowed.
    /// </summary>
    public partial struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            if (seed == 0)
            {
                throw new ArgumentException("The seed must not be zero.", nameof(seed));
            }
            state = seed;
            NextState();
        }

        private uint NextState()
        {
            uint t = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return t;
        }

        /// <summary>
        /// A float in [0, 1).
        /// </summary>
        public float NextFloat() => BitConverter.Int32BitsToSingle((int)(0x3f800000 | (NextState() >> 9))) - 1.0f;

        public float3 NextFloat3() => new float3(NextFloat(), NextFloat(), NextFloat());
    }
}
