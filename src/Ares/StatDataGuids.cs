namespace LansaLix.Ares
{
    /// <summary>
    /// The stats the code names by guid.
    /// </summary>
    public static class StatDataGuids
    {
        public const string Health = "nJj1wHLS";
        public const string MaxHealth = "VOj3zfre";

        public static bool IsCoreStat(string statDataGuid)
        {
            return statDataGuid == Health || statDataGuid == MaxHealth;
        }
    }
}
