namespace LansaLix.Ares
{
    /// <summary>
    /// Hashes that are the same on every runtime and every run, unlike GetHashCode, so peers can
    /// use them in synced state.
    /// </summary>
    public static class ConsistentHash
    {
        public static int GetHash(int value)
        {
            unchecked
            {
                uint x = (uint)value;
                x ^= x >> 16;
                x *= 0x7feb352d;
                x ^= x >> 15;
                x *= 0x846ca68b;
                x ^= x >> 16;
                return (int)x;
            }
        }

        public static int GetHash(string value)
        {
            return (int)CoreCRC.GenerateCRC(value);
        }
    }
}
