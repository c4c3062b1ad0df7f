// Stand-in for Unity.Mathematics (ships with Unity, not served by a registry): the vector types
// and functions this project calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int2 : IEquatable<int2>
    {
        public int x;
        public int y;

        public int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(int2 other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is int2 other && Equals(other);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"int2({x}, {y})";
    }

    [Serializable]
    public struct int3 : IEquatable<int3>
    {
        public int x;
        public int y;
        public int z;

        public int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool Equals(int3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object obj) => obj is int3 other && Equals(other);
        /// <summary>
        /// Here the hash comes from HashCode.Combine, which changes between runs of the process; in
        /// Unity.Mathematics an int3's hash is a fixed function of its components, as int2's is
        /// above.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"int3({x}, {y}, {z})";
    }

    [Serializable]
    public partial struct float3
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    public static class math
    {
        public static uint hash(int2 v)
        {
            return unchecked((uint)v.x * 0x83B58237u + (uint)v.y * 0xA9D919BFu + 0xD4A1B3Fu);
        }
    }
}
