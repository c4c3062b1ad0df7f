// Stand-ins for the simulation's helpers the client calls (not rebuilt here).

namespace LansaLix.Ares
{
    public static partial class WorldGenerationHelper
    {
        public const int ABSOLUTE_LAYER_COUNTER_STARTING_VALUE = 0;
    }

    public static partial class UnitStatsHelpers
    {
        /// <summary>
        /// Stats are kept in hundredths of their shown value.
        /// </summary>
        public const int UnitStatNumberForDisplayDivisor = 100;
    }
}
