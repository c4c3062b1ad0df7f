// Stand-in for the FixedPointy library's math functions, written from this project's callers.
namespace FixedPointy
{
    public static class FixMath
    {
        public static Fix Abs(Fix value) => value < Fix.Zero ? -value : value;
        public static Fix Min(Fix a, Fix b) => a < b ? a : b;
        public static Fix Max(Fix a, Fix b) => a > b ? a : b;
    }
}
