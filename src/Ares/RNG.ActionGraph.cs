using FixedPointy;

namespace LansaLix.Ares
{
    public interface IRandomNumberGenerator
    {
        /// <summary>
        /// A number from min up to, not including, maxExclusive.
        /// </summary>
        int Range(int min, int maxExclusive);
    }

    /// <summary>
    /// The world's random numbers: the same seed gives the same numbers on every machine.
    /// </summary>
    public sealed class RNG : IRandomNumberGenerator
    {
        private uint state;

        public RNG(int seed)
        {
            state = (uint)seed;
        }

        public int Range(int min, int maxExclusive)
        {
            return min + (int)(NextUInt() % (uint)(maxExclusive - min));
        }

        /// <summary>
        /// A number from 0 up to, not including, 1.
        /// </summary>
        public Fix NextFix()
        {
            return new Fix((int)(NextUInt() >> (32 - Fix.FRACTIONAL_BITS)));
        }

        /// <summary>
        /// A direction of length 1.
        /// </summary>
        public FixVec2 NextFixVec2()
        {
            Fix degrees = NextFix() * 360;
            return new FixVec2(FixMath.Cos(degrees), FixMath.Sin(degrees));
        }

        private uint NextUInt()
        {
            unchecked
            {
                state += 0x9E3779B9;
                uint z = state;
                z = (z ^ (z >> 16)) * 0x85EBCA6B;
                z = (z ^ (z >> 13)) * 0xC2B2AE35;
                return z ^ (z >> 16);
            }
        }
    }
}
