// Stand-ins for the simulation's AI and ability helpers (not rebuilt here), and the rest of
// CombatEngineHelper: the AI's choices and moves are the simulation's, so these only read the
// stand-in databases and change nothing of their own; an ability played hands its actions to the
// engine.
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's handle of an ability being used.
    /// </summary>
    public readonly struct AbilityInUseHandle
    {
        public static readonly AbilityInUseHandle Invalid = default;
    }

    public static partial class CombatEngineHelper
    {
        public static bool TryGetUnitData(EntityHandle unit, ScriptableObjectDB.IReadonly scriptableObjectDB, AssetLibrary assetLibrary, out UnitData unitData)
        {
            unitData = null;
            return scriptableObjectDB.TryGetGuid(unit, out string guid) && assetLibrary.TryGetData(guid, out unitData);
        }

        /// <summary>Where each unit of the zone stands and how much room it takes.</summary>
        public static void GetOccupiedSpaces(EntityHandle combatZone, List<UnitOccupiedSpace> occupiedSpaces, WorldState worldState, AssetLibrary assetLibrary)
        {
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            foreach (EntityHandle unit in unitCombatDB.GetUnitsInCombatZone(combatZone, Team.None, false))
            {
                worldState.GetScriptableObjectDBRo().TryGetGuid(unit, out string guid);
                occupiedSpaces.Add(new UnitOccupiedSpace(unit, worldState.GetWorldBoardDBRo().GetEntityPosition(unit), unitCombatDB.GetMovementRadius(unit), guid));
            }
        }

        public static void ProcAllStatusEffects(EntityHandle target, EntityHandle source, ProcType procType, int value, object sourceAction, bool allowProc,
            WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void ClearCountdownStatusEffects(EntityHandle combatZone, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void CountdownTurnsAndUnspawnExpiredPickups(EntityHandle combatZone, PickupDB pickupDB, WorldEngine worldEngine, WorldStateChanges worldStateChanges)
        {
        }

        public static void ExecuteEvaluationBlocks(EntityHandle unit, UnitData unitData, AIMovementBehavior movementBehavior, IReadOnlyList<AIEvaluationBlock> evaluationBlocks,
            int evaluationBlockIndexOffset, bool isMidTurnSpawn, FixVec2 combatZoneCenter, Fix combatZoneRadius, List<UnitOccupiedSpace> occupiedSpaces,
            List<UnitOccupiedSpace> existingThreatOccupiedSpaces, List<UnitOccupiedSpace> completedMovementOccupiedSpaces, UnitCombatDB unitCombatDB,
            AIActionCooldownDB aiActionCooldownDB, AIActionIntentDB aiActionIntentDB, WorldBoardDB.IReadonly worldBoardDB, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, GlobalGameData globalGameData, WorldStateChanges worldStateChanges)
        {
        }

        public static bool GetHighestScoringMovePosition(EntityHandle unit, AIMovementBehavior movementBehavior, FixVec2 position, Fix movementRadius, FixVec2 targetPosition,
            Fix maxMoveDistance, FixVec2 combatZonePosition, Fix combatZoneRadius, Fix maxRange, List<UnitOccupiedSpace> occupiedSpaces,
            List<UnitOccupiedSpace> existingThreatOccupiedSpaces, List<UnitOccupiedSpace> completedMovementOccupiedSpaces, List<FixVec2> resultMovePath,
            Fix blightInverseCombatZoneRadius, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, object scoringDebug)
        {
            return false;
        }

        public static int GetBossPhaseTransitionIndex(UnitCombatDB unitCombatDB, AssetLibrary assetLibrary, ScriptableObjectDB.IReadonly scriptableObjectDB, EntityHandle unit) => 0;

        public static void TransitionToNewAIStateImmediately(EntityHandle unit, UnitData unitData, string aiStateName, string reason, UnitCombatDB unitCombatDB, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class AIMoveHelper
    {
        public static Fix GetUnitMaxMoveDistance(EntityHandle unit, UnitCombatDB unitCombatDB, GlobalGameData globalGameData) => unitCombatDB.GetMovementRadius(unit);

        public static void MovePath(EntityHandle unit, List<FixVec2> path, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            if (path.Count > 0)
                worldState.GetWorldBoardDB().SetEntityPosition(unit, path[path.Count - 1]);
        }
    }

    public static partial class AIActionIntentDBHelper
    {
        public static void RemoveAIUnitRegularIntents(AIActionIntentDB aiActionIntentDB, EntityHandle unit, WorldStateChanges worldStateChanges)
        {
            aiActionIntentDB.RemoveIntent(unit);
        }

        public static void RemoveAIUnitDirectAttackIntents(AIActionIntentDB aiActionIntentDB, EntityHandle unit, WorldStateChanges worldStateChanges) =>
            aiActionIntentDB.RemoveDirectAttackIntent(unit);
    }

    public static partial class AbilityDBHelper
    {
        /// <summary>
        /// Queues each of the ability's actions on the engine's action stack, cast by the caster at
        /// the target and its position; the actions' target filters are the simulation's targeting
        /// and are not applied here.
        /// </summary>
        public static void PlayAbilityWithoutCost(EntityHandle caster, AbilityData abilityData, AbilityInUseHandle abilityInUse, object sourceAction, object targets,
            FixVec2 targetPosition, EntityHandle? targetEntity, bool playAnimationIfNoTargetsHit, bool isPrediction, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            foreach (ActionDataWrapper actionDataWrapper in abilityData.GetActionDataWrappers())
                worldEngine.QueueAction(new ActionState(caster, targetEntity ?? EntityHandle.InvalidEntity, targetPosition, abilityData, null), actionDataWrapper.GetAction());
        }
    }

    public static partial class TargetSelector
    {
        /// <summary>Line limits are the simulation's targeting; the position stands.</summary>
        public static FixVec2 FindTargetLimitTargetPosition(EntityHandle caster, TargetInfo.IReadonly targetInfo, FixVec2 targetPosition, WorldState.IReadonly worldState,
            WorldBoardDB.IReadonly worldBoardDB, TotemDB.IReadonly totemDB, out EntityHandle hitEntity)
        {
            hitEntity = EntityHandle.InvalidEntity;
            return targetPosition;
        }
    }
}
