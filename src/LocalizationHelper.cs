namespace LansaLix
{
    public static partial class LocalizationHelper
    {
        /// <summary>
        /// The string-table key of a run type's display name, by its matchmaking pool.
        /// </summary>
        public static string ToRunTypeLocTableEntryKey(PartySystem.State.MatchmakingPool pool)
        {
            return "RunType_" + pool;
        }
    }
}
