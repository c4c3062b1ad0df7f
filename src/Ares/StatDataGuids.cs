using System;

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
        /// The ranked difficulty is kept apart for each party size, one stat from solo to four
        /// players.
        /// </summary>
        private static readonly string[] RankedDifficultyByPartySize = { "rnkDif01", "rnkDif02", "rnkDif03", "rnkDif04" };

        public static bool IsCoreStat(string statDataGuid)
        {
            return statDataGuid == Health || statDataGuid == MaxHealth;
        }

        /// <summary>
        /// The ranked-difficulty stat for a party of numPlayers; fewer than one counts as solo, more
        /// than four as four.
        /// </summary>
        public static string GetRankedDifficultyStat(int numPlayers)
        {
            return RankedDifficultyByPartySize[Math.Clamp(numPlayers, 1, RankedDifficultyByPartySize.Length) - 1];
        }
    }
}
