// Stand-in for the FixedPointy library's conversion helpers, written from this project's callers.
namespace FixedPointy
{
    public static partial class FixedPointyExtensions
    {
        public static float ToFloat(this Fix value) => (float)value;

        public static Fix ToFix(this float value) => new Fix(value);

        /// <summary>The integer part, rounded down.</summary>
        public static int ToInt(this Fix value) => (int)value;
    }
}
