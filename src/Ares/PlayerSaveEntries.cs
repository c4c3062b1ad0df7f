using System;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// The save entry of each player on the server whose save is on, by player id.
    /// </summary>
    public sealed class PlayerSaveEntries
    {
        private readonly Dictionary<string, PlayerSaveEntry> entries = new Dictionary<string, PlayerSaveEntry>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A player's new entry replaces the one they had.
        /// </summary>
        public void AddEntry(string playerId, string characterId, PlayerSaveHashes saveHashes)
        {
            entries[playerId] = new PlayerSaveEntry(playerId, characterId, saveHashes);
        }

        public void RemoveEntry(string playerId)
        {
            entries.Remove(playerId);
        }

        public IReadOnlyDictionary<string, PlayerSaveEntry> GetEntries() => entries;
    }
}
