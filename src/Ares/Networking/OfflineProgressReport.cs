using System.Collections.Generic;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// What a player did while offline, kept in the local save for the backend to apply once the
    /// player is back online. Its entries come with the offline backend: the name of each event
    /// reported.
    /// </summary>
    public sealed class OfflineProgressReport
    {
        public List<string> entries = new List<string>();
    }
}
