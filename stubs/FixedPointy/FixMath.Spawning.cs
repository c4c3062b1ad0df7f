// Stand-in for the FixedPointy library's math functions used in spawning, written from this
// project's callers.
using System;

namespace FixedPointy
{
    public static partial class FixMath
    {
        public static Fix Square(Fix value) => value * value;

        /// <summary>The nearest whole number; a half goes to the even one, or away from zero when asked.</summary>
        public static Fix Round(Fix value, bool midpointAwayFromZero = false) =>
            (Fix)(int)Math.Round((double)value, midpointAwayFromZero ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven);

        /// <summary>The angle in degrees, from the x axis towards the y axis, that a direction points at.</summary>
        public static Fix CombatZoneAngle(FixVec2 direction) =>
            new Fix((float)(Math.Atan2((double)direction.Y, (double)direction.X) * 180 / Math.PI));
    }
}
