// Stand-in for the simulation's world-state changes and commands the client handles or sends (the simulation is not here).
namespace LansaLix.Ares
{
    public struct WorldStateChangeCharacterRename
    {
        public EntityHandle unitEntityHandle;
        public string newName;

        public WorldStateChangeCharacterRename(EntityHandle unitEntityHandle, string newName)
        {
            this.unitEntityHandle = unitEntityHandle;
            this.newName = newName;
        }
    }

    public struct WorldStateChangeSinglePlayerRankModified
    {
        public EntityHandle UnitEntityHandle { get; }
        public int NewValue { get; }

        public WorldStateChangeSinglePlayerRankModified(EntityHandle unitEntityHandle, int newValue)
        {
            UnitEntityHandle = unitEntityHandle;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Tells the simulation that the party rank of the unit's player changed.
    /// </summary>
    public sealed class WorldCommandNotifyPartyRankChange : WorldCommand
    {
        public EntityHandle UnitEntityHandle { get; }

        public WorldCommandNotifyPartyRankChange(EntityHandle unitEntityHandle)
        {
            UnitEntityHandle = unitEntityHandle;
        }

        /// <summary>
        /// The party's rank is the backend's; the stand-in world keeps nothing that follows it.
        /// </summary>
        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
        }
    }
}
