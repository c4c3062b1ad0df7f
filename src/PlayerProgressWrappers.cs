namespace LansaLix
{
    /// <summary>
    /// The player's season progress as the logbook shows it: the season XP before and after the
    /// run.
    /// </summary>
    public sealed class PlayerSeasonWrapper
    {
        public int seasonXpBeforeRun;
        public int seasonXp;
    }

    /// <summary>
    /// The player's quests as the logbook shows them: how many the run completed.
    /// </summary>
    public sealed class PlayerQuestsWrapper
    {
        public int numQuestsCompletedThisRun;
    }
}
