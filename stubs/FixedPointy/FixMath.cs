// Stand-in for the FixedPointy library's math functions, written from this project's callers.
namespace FixedPointy
{
    public static partial class FixMath
    {
        public static Fix Abs(Fix value) => value < Fix.Zero ? -value : value;
        public static Fix Min(Fix a, Fix b) => a < b ? a : b;
        public static Fix Max(Fix a, Fix b) => a > b ? a : b;
        public static Fix Clamp(Fix value, Fix min, Fix max) => value < min ? min : value > max ? max : value;

        public static Fix Floor(Fix value) => new Fix(value.Raw & ~Fix.FRACTION_MASK);
        public static Fix Ceiling(Fix value) => Floor(value + new Fix(Fix.FRACTION_MASK));

        /// <summary>The nearest whole number; a half rounds up.</summary>
        public static Fix Round(Fix value) => Floor(value + Fix.Half);

        /// <summary>The sine of an angle in degrees.</summary>
        public static Fix Sin(Fix degrees) => new Fix((float)System.Math.Sin((double)degrees * System.Math.PI / 180));

        /// <summary>The cosine of an angle in degrees.</summary>
        public static Fix Cos(Fix degrees) => new Fix((float)System.Math.Cos((double)degrees * System.Math.PI / 180));
    }
}
