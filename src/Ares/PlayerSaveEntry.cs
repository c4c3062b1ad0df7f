namespace LansaLix.Ares
{
    /// <summary>
    /// What is saved of one player's character: who it is and the hashes of what was last saved.
    /// </summary>
    public sealed class PlayerSaveEntry
    {
        public string PlayerId { get; }
        public string CharacterId { get; }
        public PlayerSaveHashes SaveHashes { get; }
        public EntityHandle UnitEntHandle => SaveHashes.UnitEntHandle;

        public PlayerSaveEntry(string playerId, string characterId, PlayerSaveHashes saveHashes)
        {
            PlayerId = playerId;
            CharacterId = characterId;
            SaveHashes = saveHashes;
        }
    }
}
