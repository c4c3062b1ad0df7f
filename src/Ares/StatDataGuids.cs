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

        /// <summary>
        /// The stats a player keeps across their characters: the ranked difficulties, the trinket
        /// counts, the level XP modifier and the season level and XP.
        /// </summary>
        private static readonly string[] PlayerLevelStats = { "rnkDif01", "rnkDif02", "rnkDif03", "rnkDif04", "YhryT6Wf", "gQKLeQ3n", "zhfm1nvz", "RPXu6D7I", "ggntvzpF" };

        public static bool IsPlayerLevelStat(string statDataGuid)
        {
            return Array.IndexOf(PlayerLevelStats, statDataGuid) >= 0;
        }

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
