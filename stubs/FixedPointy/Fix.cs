// Stand-in for the FixedPointy library (not served by any registry): Q16.16 fixed-point numbers,
// written from this project's callers. The arithmetic is real.
using System;

namespace FixedPointy
{
    [Serializable]
    public partial struct Fix : IEquatable<Fix>, IComparable<Fix>
    {
        public const int FRACTIONAL_BITS = 16;
        public const int FRACTION_MASK = (1 << FRACTIONAL_BITS) - 1;

        public static readonly Fix Zero = new Fix(0);
        public static readonly Fix One = new Fix(1 << FRACTIONAL_BITS);
        public static readonly Fix Half = new Fix(1 << (FRACTIONAL_BITS - 1));
        public static readonly Fix Epsilon = new Fix(1);
        public static readonly Fix MinValue = new Fix(int.MinValue);
        public static readonly Fix MaxValue = new Fix(int.MaxValue);
        public const int MaxInteger = int.MaxValue >> FRACTIONAL_BITS;

        private readonly int raw;

        /// <summary>Raw bits: new Fix(1) is the smallest step, not the number one.</summary>
        public Fix(int rawValue)
        {
            raw = rawValue;
        }

        public Fix(float value)
        {
            raw = (int)Math.Round(value * (1 << FRACTIONAL_BITS));
        }

        public int Raw => raw;

        public static Fix Ratio(int numerator, int denominator)
        {
            return new Fix((int)(((long)numerator << FRACTIONAL_BITS) / denominator));
        }

        public static implicit operator Fix(int value) => new Fix(value << FRACTIONAL_BITS);
        public static explicit operator int(Fix value) => value.raw >> FRACTIONAL_BITS;
        public static implicit operator float(Fix value) => value.raw / (float)(1 << FRACTIONAL_BITS);
        public static explicit operator double(Fix value) => value.raw / (double)(1 << FRACTIONAL_BITS);

        public static Fix operator +(Fix a, Fix b) => new Fix(a.raw + b.raw);
        public static Fix operator -(Fix a, Fix b) => new Fix(a.raw - b.raw);
        public static Fix operator -(Fix a) => new Fix(-a.raw);
        public static Fix operator *(Fix a, Fix b) => new Fix((int)(((long)a.raw * b.raw) >> FRACTIONAL_BITS));
        public static Fix operator /(Fix a, Fix b) => new Fix((int)(((long)a.raw << FRACTIONAL_BITS) / b.raw));
        public static Fix operator %(Fix a, Fix b) => new Fix(a.raw % b.raw);

        public static bool operator ==(Fix a, Fix b) => a.raw == b.raw;
        public static bool operator !=(Fix a, Fix b) => a.raw != b.raw;
        public static bool operator <(Fix a, Fix b) => a.raw < b.raw;
        public static bool operator >(Fix a, Fix b) => a.raw > b.raw;
        public static bool operator <=(Fix a, Fix b) => a.raw <= b.raw;
        public static bool operator >=(Fix a, Fix b) => a.raw >= b.raw;

        public bool Equals(Fix other) => raw == other.raw;
        public override bool Equals(object obj) => obj is Fix other && raw == other.raw;
        public override int GetHashCode() => raw;
        public int CompareTo(Fix other) => raw.CompareTo(other.raw);

        public override string ToString()
        {
            return ((double)this).ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
