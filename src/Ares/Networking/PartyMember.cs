using System;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A member of a party as the backend reports it: the player and the ranked difficulty level
    /// the player carries.
    /// </summary>
    [Serializable]
    public class PartyMember
    {
        public string playerId = string.Empty;
        public int rankedModeDifficultyLevel;
    }
}
