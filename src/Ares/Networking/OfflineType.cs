namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// Whether a save was written while the game ran offline, and how.
    /// </summary>
    public enum OfflineType : byte
    {
        None,
        OfflineSoloRun,
    }
}
