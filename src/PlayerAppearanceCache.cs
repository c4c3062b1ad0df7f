using System;
using System.Collections.Generic;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    /// <summary>
    /// The looks of other players, by player id, kept while they are in the party.
    /// </summary>
    public sealed class PlayerAppearanceCache
    {
        private readonly Dictionary<string, object> appearancesByPlayerId = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Drops the entries of players who are not among members.
        /// </summary>
        public void PruneEntries(PartyMember[] members)
        {
            var keep = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (PartyMember member in members)
            {
                keep.Add(member.playerId);
            }
            foreach (string playerId in new List<string>(appearancesByPlayerId.Keys))
            {
                if (!keep.Contains(playerId))
                {
                    appearancesByPlayerId.Remove(playerId);
                }
            }
        }
    }
}
