// Stand-in for the simulation engine's world state (not rebuilt here): it holds the world-state
// databases, which keep what the project's code writes into them and answer reads from that.
namespace LansaLix.Ares
{
    public sealed partial class WorldState : WorldState.IReadonly
    {
        private readonly UnitCombatDB unitCombatDB = new UnitCombatDB();
        private readonly StatusEffectDB statusEffectDB = new StatusEffectDB();
        private readonly WorldGenerationDB worldGenerationDB = new WorldGenerationDB();
        private readonly EntityDB entityDB = new EntityDB();
        private readonly ScriptableObjectDB scriptableObjectDB = new ScriptableObjectDB();
        private readonly WorldBoardDB worldBoardDB = new WorldBoardDB();
        private readonly CombatZoneDB combatZoneDB = new CombatZoneDB();
        private readonly UnitResourceDB unitResourceDB = new UnitResourceDB();
        private readonly InventoryDB inventoryDB = new InventoryDB();
        private readonly CharacterClassDB characterClassDB = new CharacterClassDB();
        private readonly EquipmentDB equipmentDB = new EquipmentDB();
        private readonly AIActionCooldownDB aiActionCooldownDB = new AIActionCooldownDB();
        private readonly AIActionIntentDB aiActionIntentDB = new AIActionIntentDB();
        private readonly PickupDB pickupDB;
        private readonly TotemDB totemDB = new TotemDB();
        private readonly BoostedXpDB boostedXpDB = new BoostedXpDB();
        private readonly RunTrackingDB runTrackingDB = new RunTrackingDB();
        private readonly AbilityDB abilityDB = new AbilityDB();

        public WorldState()
        {
            pickupDB = new PickupDB(entityDB);
        }

        public UnitCombatDB GetUnitCombatDB() => unitCombatDB;
        public StatusEffectDB GetStatusEffectDB() => statusEffectDB;
        public UnitCombatDB.IReadonly GetUnitCombatDBRo() => unitCombatDB;
        public StatusEffectDB.IReadonly GetStatusEffectDBRo() => statusEffectDB;
        public WorldGenerationDB GetWorldGenerationDB() => worldGenerationDB;
        public WorldGenerationDB.IReadonly GetWorldGenerationDBRo() => worldGenerationDB;
        public EntityDB GetEntityDB() => entityDB;
        public ScriptableObjectDB GetScriptableObjectDB() => scriptableObjectDB;
        public ScriptableObjectDB.IReadonly GetScriptableObjectDBRo() => scriptableObjectDB;
        public WorldBoardDB GetWorldBoardDB() => worldBoardDB;
        public WorldBoardDB.IReadonly GetWorldBoardDBRo() => worldBoardDB;
        public CombatZoneDB GetCombatZoneDB() => combatZoneDB;
        public CombatZoneDB.IReadonly GetCombatZoneDBRo() => combatZoneDB;
        public UnitResourceDB GetUnitResourceDB() => unitResourceDB;
        public InventoryDB GetInventoryDB() => inventoryDB;
        public InventoryDB.IReadonly GetInventoryDBRo() => inventoryDB;
        public CharacterClassDB GetCharacterClassDB() => characterClassDB;
        public CharacterClassDB.IReadonly GetCharacterClassDBRo() => characterClassDB;
        public EquipmentDB.IReadonly GetEquipmentDBRo() => equipmentDB;
        public AIActionCooldownDB GetAIActionCooldownDB() => aiActionCooldownDB;
        public AIActionIntentDB GetAIActionIntentDB() => aiActionIntentDB;
        public PickupDB GetPickupDB() => pickupDB;
        public TotemDB.IReadonly GetTotemDBRo() => totemDB;
        public BoostedXpDB GetBoostedXpDB() => boostedXpDB;
        public BoostedXpDB.IReadonly GetBoostedXpDBRo() => boostedXpDB;
        public RunTrackingDB GetRunTrackingDB() => runTrackingDB;
        public RunTrackingDB.IReadonly GetRunTrackingDBRo() => runTrackingDB;
        public AbilityDB.IReadonly GetAbilityDBRo() => abilityDB;
        public PickupDB.IReadonly GetPickupDBRo() => pickupDB;
        public UnitResourceDB.IReadonly GetUnitResourceDBRo() => unitResourceDB;

        /// <summary>
        /// The world's random numbers are the world generation's, seeded with the run.
        /// </summary>
        public RNG GetRNG() => worldGenerationDB.GetRNG();

        public partial interface IReadonly
        {
            UnitCombatDB.IReadonly GetUnitCombatDBRo();
            StatusEffectDB.IReadonly GetStatusEffectDBRo();
            WorldGenerationDB.IReadonly GetWorldGenerationDBRo();
            ScriptableObjectDB.IReadonly GetScriptableObjectDBRo();
            WorldBoardDB.IReadonly GetWorldBoardDBRo();
            CombatZoneDB.IReadonly GetCombatZoneDBRo();
            AbilityDB.IReadonly GetAbilityDBRo();
            EquipmentDB.IReadonly GetEquipmentDBRo();
            InventoryDB.IReadonly GetInventoryDBRo();
            PickupDB.IReadonly GetPickupDBRo();
            TotemDB.IReadonly GetTotemDBRo();
            UnitResourceDB.IReadonly GetUnitResourceDBRo();
        }
    }
}
