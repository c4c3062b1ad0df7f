namespace LansaLix.Ares
{
    /// <summary>
    /// The stats the code names by guid.
    /// </summary>
    public static class StatDataGuids
    {
        public const string Health = "nJj1wHLS";
        public const string MaxHealth = "VOj3zfre";

        /// <summary>
        /// The ranked difficulty stats, one for each party size from 1 to 4. Their data is not in
        /// data/, so each guid is the stat's name.
        /// </summary>
        private static readonly string[] rankedDifficultyStats = { "RankedDifficulty1", "RankedDifficulty2", "RankedDifficulty3", "RankedDifficulty4" };

        public static string GetRankedDifficultyStat(int numPlayers)
        {
            return rankedDifficultyStats[numPlayers - 1];
        }

        public static bool IsCoreStat(string statDataGuid)
        {
            return statDataGuid == Health || statDataGuid == MaxHealth;
        }
    }
}
