// Stand-in for the simulation engine's world state (not rebuilt here): the databases the action-graph
// nodes read, and the world's random numbers.
namespace LansaLix.Ares
{
    public sealed partial class WorldState
    {
        private readonly RNG rng = new RNG(0);
        private readonly AIActionIntentDB aiActionIntentDB = new AIActionIntentDB();
        private readonly AbilityDB abilityDB = new AbilityDB();
        private readonly CombatZoneDB combatZoneDB = new CombatZoneDB();
        private readonly EquipmentDB equipmentDB = new EquipmentDB();
        private readonly InventoryDB inventoryDB = new InventoryDB();
        private readonly PickupDB pickupDB = new PickupDB();
        private readonly ScriptableObjectDB scriptableObjectDB = new ScriptableObjectDB();
        private readonly TotemDB totemDB = new TotemDB();
        private readonly UnitResourceDB unitResourceDB = new UnitResourceDB();
        private readonly WorldBoardDB worldBoardDB = new WorldBoardDB();
        private readonly WorldGenerationDB worldGenerationDB = new WorldGenerationDB();

        public RNG GetRNG() => rng;
        public AIActionIntentDB GetAIActionIntentDB() => aiActionIntentDB;
        public AbilityDB.IReadonly GetAbilityDBRo() => abilityDB;
        public CombatZoneDB.IReadonly GetCombatZoneDBRo() => combatZoneDB;
        public EquipmentDB.IReadonly GetEquipmentDBRo() => equipmentDB;
        public InventoryDB.IReadonly GetInventoryDBRo() => inventoryDB;
        public PickupDB.IReadonly GetPickupDBRo() => pickupDB;
        public ScriptableObjectDB.IReadonly GetScriptableObjectDBRo() => scriptableObjectDB;
        public TotemDB.IReadonly GetTotemDBRo() => totemDB;
        public UnitResourceDB.IReadonly GetUnitResourceDBRo() => unitResourceDB;
        public WorldBoardDB.IReadonly GetWorldBoardDBRo() => worldBoardDB;
        public WorldGenerationDB.IReadonly GetWorldGenerationDBRo() => worldGenerationDB;

        public partial interface IReadonly
        {
            AbilityDB.IReadonly GetAbilityDBRo();
            CombatZoneDB.IReadonly GetCombatZoneDBRo();
            EquipmentDB.IReadonly GetEquipmentDBRo();
            InventoryDB.IReadonly GetInventoryDBRo();
            PickupDB.IReadonly GetPickupDBRo();
            ScriptableObjectDB.IReadonly GetScriptableObjectDBRo();
            TotemDB.IReadonly GetTotemDBRo();
            UnitResourceDB.IReadonly GetUnitResourceDBRo();
            WorldBoardDB.IReadonly GetWorldBoardDBRo();
            WorldGenerationDB.IReadonly GetWorldGenerationDBRo();
        }
    }
}
