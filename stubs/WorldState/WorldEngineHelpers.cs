// Stand-ins for the simulation engine's world helpers (not rebuilt here): adding and removing
// entities, combat zones, combat resolution and spawn-position search, as plain reads and writes of
// the stand-in databases with no game rules of their own.
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class EntityDBHelpers
    {
        /// <summary>
        /// Makes a unit from its data: an entity with its data guid, team, place, radii and the
        /// data's stats.
        /// </summary>
        public static EntityHandle AddUnit(WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, FixVec2 worldPositionOrigin, FixVec2 worldPosition,
            Fix rotation, Team team, string unitDataGuid, WorldStateChanges worldStateChanges, out UnitData unitData)
        {
            EntityHandle unit = worldState.GetEntityDB().AddEntity();
            worldState.GetScriptableObjectDB().SetGuid(unit, unitDataGuid);
            worldState.GetWorldBoardDB().SetEntityPosition(unit, worldPosition);
            worldState.GetWorldBoardDB().SetEntityRotation(unit, rotation);
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            unitCombatDB.AddUnit(unit, team);
            if (assetLibrary.TryGetData(unitDataGuid, out unitData))
            {
                unitCombatDB.SetRadii(unit, unitData.GetTargetingRadius(), unitData.GetMovementRadius());
                unitCombatDB.SetInitialStats(unit, unitData.StatEntries);
                unitCombatDB.SetIsVillain(unit, unitData.IsVillain);
            }
            return unit;
        }

        public static void RemoveEntity(WorldState worldState, EntityHandle entity)
        {
            worldState.GetEntityDB().RemoveEntity(entity);
            worldState.GetScriptableObjectDB().Remove(entity);
            worldState.GetWorldBoardDB().Remove(entity);
            worldState.GetUnitCombatDB().RemoveUnit(entity);
            worldState.GetStatusEffectDB().RemoveAll(entity);
        }
    }

    public static partial class CombatZoneDBHelper
    {
        /// <summary>The unit's zone is in a turn phase of combat.</summary>
        public static bool IsInActiveCombat(this EntityHandle unit, UnitCombatDB.IReadonly unitCombatDB, CombatZoneDB.IReadonly combatZoneDB)
        {
            return combatZoneDB.TryGetCombatStateRo(unitCombatDB.GetCombatZoneEntityHandle(unit), out CombatState.IReadonly combatState)
                   && combatState.GetTurnPhaseStateMachineRo().GetCurrentTurnPhase().IsCombatActive();
        }
    }

    public static partial class WorldBoardHelper
    {
        /// <summary>Where a player unit of the zone stands, picked with the world's random numbers.</summary>
        public static FixVec2 GetRandomPlayerPositionInCombatZone(EntityHandle combatZone, WorldState worldState)
        {
            var players = new List<EntityHandle>();
            foreach (EntityHandle unit in worldState.GetUnitCombatDB().GetUnitsInCombatZone(combatZone, Team.Player))
                players.Add(unit);
            return players.Count == 0 ? FixVec2.Zero : worldState.GetWorldBoardDB().GetEntityPosition(players[worldState.GetRNG().Next(players.Count)]);
        }
    }

    public static partial class ChunkHelper
    {
        /// <summary>Chunks have no bounds kept here, so no chunk holds a position.</summary>
        public static EntityHandle ChunkContainingPosition(FixVec2 position, WorldGenerationDB.IReadonly worldGenerationDB, WorldBoardDB.IReadonly worldBoardDB,
            ScriptableObjectDB.IReadonly scriptableObjectDB, AssetLibrary assetLibrary)
        {
            return EntityHandle.InvalidEntity;
        }
    }

    public static partial class WorldEngineHelper
    {
        /// <summary>The first zone whose fence radius reaches the point.</summary>
        public static EntityHandle GetCombatZoneContainingPoint(FixVec2 point, CombatZoneDB.IReadonly combatZoneDB, WorldBoardDB.IReadonly worldBoardDB, CombatZone.CombatZoneRadius radius)
        {
            foreach (EntityHandle combatZone in combatZoneDB.GetCombatZones())
            {
                Fix fenceRadius = combatZoneDB.GetFenceRadius(combatZone);
                if ((point - worldBoardDB.GetEntityPosition(combatZone)).GetSqrMagnitude() <= fenceRadius * fenceRadius)
                    return combatZone;
            }
            return EntityHandle.InvalidEntity;
        }

        /// <summary>
        /// The first position the tries give inside the zone (when one is asked for); the navmesh
        /// and the other units are the simulation's and are not checked here.
        /// </summary>
        public static bool TryToFindAUnitSpawnPosition(out FixVec2 spawnPosition, Fix spawnUnitRadius, EntityHandle combatZone, int numLineCastChecks,
            WorldStateNavigation.IReadonly navigation, WorldState.IReadonly worldState, AssetLibrary assetLibrary, Func<int, FixVec2> positionForTry,
            bool requireInCombatZone = false, bool requireNavmeshPosition = false, bool forbidFindingPositionsOutsideMaxSpawnRadius = false, EntityHandle? spawningEntityHandle = null)
        {
            for (int tryIndex = 0; tryIndex < numLineCastChecks; tryIndex++)
            {
                spawnPosition = positionForTry(tryIndex);
                if (!requireInCombatZone || (combatZone.IsValid && GetCombatZoneContainingPoint(spawnPosition, worldState.GetCombatZoneDBRo(), worldState.GetWorldBoardDBRo(), CombatZone.CombatZoneRadius.TriggerRadius) == combatZone))
                    return true;
            }
            spawnPosition = default;
            return false;
        }

        public static void SetManaToMax(this EntityHandle unit, GameplayChangeContext context, UnitCombatDB unitCombatDB, UnitResourceDB unitResourceDB, WorldStateChanges worldStateChanges)
        {
            unitResourceDB.SetMana(unit, unitResourceDB.GetMaxMana(unit));
        }

        /// <summary>Winning and losing are the simulation's rules; no combat ends here.</summary>
        public static bool CheckForCombatResolution(WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges) => false;

        public static bool IsWinConditionMet(EntityHandle combatZone, CombatZoneDB.IReadonly combatZoneDB, UnitCombatDB unitCombatDB, ScriptableObjectDB.IReadonly scriptableObjectDB, AssetLibrary assetLibrary) => false;

        public static bool HasLostBattle(EntityHandle combatZone, UnitCombatDB unitCombatDB) => false;

        public static void EvalCombatZoneAfterPlayerRemoved(EntityHandle combatZone, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void CleanupDyingUnit(EntityHandle unit, IEnumerable<EntityHandle> survivors, bool isInActiveCombat, bool skipDeathEffects, WorldEngine worldEngine,
            WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            worldState.GetUnitCombatDB().SetIsDead(unit, true);
        }
    }
}
