using FixedPointy;
using FlatBuffers;

namespace LansaLix.Ares
{
    /// <summary>
    /// The simulation's deterministic random numbers: the same seed gives the same sequence on every
    /// peer and platform (a SplitMix64 stream), and the state copies, hashes and packs with the
    /// world state.
    /// </summary>
    public interface IRandomNumberGenerator
    {
        /// <summary>
        /// A number from min up to, not including, maxExclusive.
        /// </summary>
        int Range(int min, int maxExclusive);
    }

    public sealed class RNG : IVerifyHash, ICopyTo<RNG>, IRandomNumberGenerator
    {
        private ulong state;

        /// <summary>
        /// A seed that differs from run to run, for randomness that need not be replayed.
        /// </summary>
        public static int GetRandomSeed() => System.Environment.TickCount;

        public RNG(int seed)
        {
            Reset(seed);
        }

        /// <summary>
        /// Starts the sequence over from seed.
        /// </summary>
        public void Reset(int seed)
        {
            state = (uint)seed;
        }

        private uint NextUInt()
        {
            unchecked
            {
                state += 0x9E3779B97F4A7C15UL;
                ulong z = state;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                return (uint)((z ^ (z >> 31)) >> 32);
            }
        }

        /// <summary>
        /// A number from 0 up to, not including, maxExclusive (0 when maxExclusive is 0 or less).
        /// </summary>
        public int Next(int maxExclusive)
        {
            uint value = NextUInt();
            return maxExclusive <= 0 ? 0 : (int)(((ulong)value * (uint)maxExclusive) >> 32);
        }

        public int Range(int min, int maxExclusive)
        {
            return min + Next(maxExclusive - min);
        }

        /// <summary>
        /// A number from 0 up to, not including, 1, in steps of the smallest Fix.
        /// </summary>
        public Fix NextFix()
        {
            return new Fix((int)(NextUInt() >> (32 - Fix.FRACTIONAL_BITS)));
        }

        /// <summary>
        /// A direction of length 1 at an even random angle.
        /// </summary>
        public FixVec2 NextFixVec2()
        {
            Fix degrees = NextFix() * (Fix)360;
            return new FixVec2(FixMath.Cos(degrees), FixMath.Sin(degrees));
        }

        public RNG CopyTo(RNG copyTo)
        {
            copyTo.state = state;
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance((long)state);
            return hash.hash;
        }

        public struct FbRNG : IFlatbufferObject
        {
            private Table __p;

            public ByteBuffer ByteBuffer => __p.bb;

            public void __init(int _i, ByteBuffer _bb)
            {
                __p = new Table(_i, _bb);
            }

            public FbRNG __assign(int _i, ByteBuffer _bb)
            {
                __init(_i, _bb);
                return this;
            }

            public ulong State
            {
                get
                {
                    int o = __p.__offset(4);
                    return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : 0UL;
                }
            }

            public RNG UnPack()
            {
                return new RNG(0) { state = State };
            }

            public static Offset<FbRNG> Pack(FlatBufferBuilder builder, RNG _o, IFlatBufferContext context)
            {
                if (_o == null)
                    return default;
                builder.StartTable(1);
                builder.AddUlong(0, _o.state, 0);
                return new Offset<FbRNG>(builder.EndTable());
            }
        }
    }
}
