namespace LansaLix.Ares
{
    /// <summary>
    /// The hashes of a player's save components as last saved, for the unit entity of the player.
    /// A cleared component is saved at the next save whatever its hash.
    /// </summary>
    public sealed class PlayerSaveHashes
    {
        public EntityHandle UnitEntHandle { get; }
        private SaveComponent clearedComponents;

        private PlayerSaveHashes(EntityHandle unitEntHandle)
        {
            UnitEntHandle = unitEntHandle;
        }

        /// <summary>
        /// Hashes with nothing saved yet.
        /// </summary>
        public static PlayerSaveHashes CreateEmpty(EntityHandle unitEntHandle)
        {
            return new PlayerSaveHashes(unitEntHandle);
        }

        public void ClearSaveHashes(SaveComponent saveComponents)
        {
            clearedComponents |= saveComponents;
        }
    }
}
