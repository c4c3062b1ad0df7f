namespace LansaLix.Ares
{
    /// <summary>
    /// The stats the client reads for what they do, by the guid of their data. Their data is not
    /// in data/, so each guid is the stat's name.
    /// </summary>
    public static class FunctionalStats
    {
        public const string SubscriptionTierLevel = "SubscriptionTierLevel";
        public const string SubscriptionTierLevelMax = "SubscriptionTierLevelMax";
    }
}
