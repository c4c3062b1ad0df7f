namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// One character's part of a player's save, as the backend stores it.
    /// </summary>
    public sealed class CharacterSheetWrapper
    {
        public string playerId = string.Empty;
        public string characterId = string.Empty;
        public string characterIdentityJson = string.Empty;
        public string[] cosmeticItemIds = new string[0];
        public string[] battlePassItemIds = new string[0];
        public int saveGameId;
    }
}
