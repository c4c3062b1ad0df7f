// Stand-in for the simulation engine's world state (continued): the world-generation, inventory and season databases the client reads.
namespace LansaLix.Ares
{
    public sealed partial class WorldState
    {
        private readonly WorldGenerationDB worldGenerationDB = new WorldGenerationDB();
        private readonly InventoryDB inventoryDB = new InventoryDB();
        private readonly SeasonDB seasonDB = new SeasonDB();

        public WorldGenerationDB.IReadonly GetWorldGenerationDBRo() => worldGenerationDB;
        public InventoryDB.IReadonly GetInventoryDBRo() => inventoryDB;
        public SeasonDB.IReadonly GetSeasonDBRo() => seasonDB;

        public partial interface IReadonly
        {
            WorldGenerationDB.IReadonly GetWorldGenerationDBRo();
            InventoryDB.IReadonly GetInventoryDBRo();
            SeasonDB.IReadonly GetSeasonDBRo();
        }
    }
}
