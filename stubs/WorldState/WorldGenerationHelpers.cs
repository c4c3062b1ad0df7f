// Stand-ins for the simulation's world-generation, mutator, blight, player-record, class and
// resource helpers (not rebuilt here): plain reads and writes of the stand-in databases. Mutators,
// blight, trinkets and player records are the simulation's and the backend's, so they change
// nothing here.
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class WorldGenerationHelper
    {
        /// <summary>
        /// The stage a hub session builds (shipped in data/Stage).
        /// </summary>
        public const string HubStageGuid = "hubStg01";

        /// <summary>The world is the hub while its stage is the hub's.</summary>
        public static bool IsCurrentWorldHub(WorldGenerationDB.IReadonly worldGenerationDB) => worldGenerationDB.GetStageGuid() == HubStageGuid;

        public static bool IsCurrentWorldIntroStage(WorldGenerationDB.IReadonly worldGenerationDB, GlobalGameData globalGameData) =>
            globalGameData.GetWorldGenFirstRunStage() != null && worldGenerationDB.GetStageGuid() == globalGameData.GetWorldGenFirstRunStage().Guid;

        public static RunType GetRunType(WorldGenerationDB.IReadonly worldGenerationDB) => worldGenerationDB.GetIsRankedRun() ? RunType.Ranked : RunType.None;

        public static void ApplyAllMutatorsToUnit(EntityHandle unit, AssetLibrary assetLibrary, WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
        }

        public static void ApplyTieredStatusEffectsToNewlySpawnedUnits(EntityHandle unit, EntityHandle combatZone, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class StageMutatorHelper
    {
        public static bool TrySwapMutatorUnit(string unitDataGuid, out IReadOnlyList<StageMutatorUnitSwapData> unitSwapData, WorldState worldState, AssetLibrary assetLibrary)
        {
            unitSwapData = null;
            return false;
        }

        public static bool ShouldApplyToEnemyScale(CombatEncounterEnemyScalingModel scalingModel, StageMutatorEnemyScalingModelFilter filter) =>
            filter == StageMutatorEnemyScalingModelFilter.Everything;
    }

    public static partial class BlightHelper
    {
        public static void IncrementCorruption(int amount, UnitCombatDB unitCombatDB, WorldStateChanges worldStateChanges) => unitCombatDB.IncrementCorruption(amount);

        public static void ApplyBlightIfNecessary(EntityHandle combatZone, int turnIndex, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void ApplyBlightToNewlySpawnedUnit(EntityHandle unit, EntityHandle combatZone, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static Fix GetInverseCombatZoneBlightRadius(IEnumerable<EntityHandle> units, WorldState worldState, AssetLibrary assetLibrary) => Fix.Zero;
    }

    public static partial class PlayerRecordHelper
    {
        public static void FindEntityHandlesForPlayersInRun(UnitCombatDB.IReadonly unitCombatDB, List<EntityHandle> playerHandles)
        {
            foreach (EntityHandle unit in unitCombatDB.GetUnits())
            {
                if (UnitCombatDBHelper.GetUnitIsPlayer(unitCombatDB, unit))
                    playerHandles.Add(unit);
            }
        }

        public static int GetNumPlayersInRun(UnitCombatDB.IReadonly unitCombatDB)
        {
            var playerHandles = new List<EntityHandle>();
            FindEntityHandlesForPlayersInRun(unitCombatDB, playerHandles);
            return playerHandles.Count;
        }
    }

    public static partial class TrinketsHelper
    {
        public static void RestoreTrinketStatsOnRespawn(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class CharacterClassDBHelper
    {
        public static CharacterClassType GetCharacterClassType(EntityHandle unit, CharacterClassDB.IReadonly characterClassDB, AssetLibrary assetLibrary) =>
            characterClassDB.TryGetCharacterClassDataId(unit, out string guid) && assetLibrary.TryGetData(guid, out CharacterClassData data) ? data.ClassType : CharacterClassType.None;

        public static void SetupUnitFromCharacterClass(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class CharacterAppearanceHelper
    {
        public static FixColor3 GetCharacterBodyTint(EntityHandle unit, InventoryDB inventoryDB, GlobalGameData globalGameData) =>
            inventoryDB.TryGetCharacterBodyTint(unit, out FixColor3 bodyTint) ? bodyTint : default;
        public static HairTints GetCharacterHairTints(EntityHandle unit, InventoryDB inventoryDB, GlobalGameData globalGameData) => default;
        public static IEnumerable<CharacterFaceDecalPlacement> GetCharacterFaceDecals(EntityHandle unit, InventoryDB inventoryDB, GlobalGameData globalGameData) =>
            inventoryDB.TryGetCharacterFaceDecals(unit, out IReadOnlyList<CharacterFaceDecalPlacement> faceDecals) ? faceDecals : new List<CharacterFaceDecalPlacement>();
    }

    public static partial class UnitResourceDBHelper
    {
        public static void SetResource(UnitResourceDB unitResourceDB, UnitCombatDB unitCombatDB, EntityHandle unit, ResourceType resourceType, int value, bool clamp,
            GameplayChangeContext context, WorldStateChanges worldStateChanges)
        {
            unitResourceDB.SetResource(unit, resourceType, value);
        }
    }
}
