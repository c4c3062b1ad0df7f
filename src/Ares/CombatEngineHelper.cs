/*
 * Runs the enemy side of a combat turn for one combat zone. The start phase opens the enemy team
 * subphase, clears countdown statuses and advances corruption and blight. It then lowers AI action
 * cooldowns, clears per-turn proc counts, refills each enemy's shield stat and mana, and counts
 * down pickups. The main phase works in passes: in spawn order, each enemy fires start-of-turn
 * procs, clears stun and plays its stored next-turn and direct-attack intents; the action stack is
 * then resolved and combat end is checked. Next, enemies run boss phase transitions and their
 * current AI state's evaluation blocks, ordered by boss phase transition index, then any enemies
 * not yet run follow in spawn order. Cooldown records are keyed by a flat block index (spawn block
 * count plus phase offset plus blocks of earlier states), and each unit's work is bracketed by
 * begin and end subphase changes appended to the shared WorldStateChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FixedPointy;
using Newtonsoft.Json;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using Vector2 = UnityEngine.Vector2;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
public static partial class CombatEngineHelper
{
#region StartTurn

    /// <summary>
    /// Special handling to execute behavior the turn phase outside of the normal flow in the WorldEngine (pieces such as evaluating wanted actions, processing status effects, etc are handled in that logic)
    /// Instead this is where pieces such as decrementing countdown, resetting resource values, etc are handled
    /// </summary>
    private static void ExecuteTurnPhaseStartEnemyTurn(int turnIndex, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, EntityHandle combatZoneEntityHandle)
    {
        UnitCombatDB unitCombatDb = worldState.GetUnitCombatDB();
        UnitResourceDB unitResourceDb = worldState.GetUnitResourceDB();
        StatusEffectDB statusEffectDbRo = worldState.GetStatusEffectDB();
        PickupDB pickupDB = worldState.GetPickupDB();
        ScriptableObjectDB.IReadonly scriptableObjectDbRo = worldState.GetScriptableObjectDBRo();
        CombatZoneDB.IReadonly combatZoneDbRo = worldState.GetCombatZoneDBRo();

        // The team begin marker is appended before any change this method produces, so every later
        // change of the start phase falls inside it.
        worldStateChanges.Add(new WorldStateChangeEnemyTeamTurnSubphaseBegin(combatZoneEntityHandle));
        // Countdown statuses are cleared before corruption and blight are processed for this turn.
        ClearCountdownStatusEffects(combatZoneEntityHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

        // Corruption rises by one on every enemy turn start except the first (turnIndex 0), so
        // across turns 0 to 3 it is raised three times.
        if (turnIndex > 0)
        {
            BlightHelper.IncrementCorruption(1, unitCombatDb, worldStateChanges);
        }
        // Blight runs for every turnIndex, including 0, and always after the corruption increment
        // above.
        BlightHelper.ApplyBlightIfNecessary(combatZoneEntityHandle, turnIndex, worldEngine, worldState, assetLibrary, worldStateChanges);

        // Decrease AI intent cooldown for existing abilities
        foreach (EntityHandle unitHandle in unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Enemy))
        {
            // Units whose data cannot be resolved keep their cooldowns unchanged this turn.
            if (TryGetUnitData(unitHandle, scriptableObjectDbRo, assetLibrary, out var unitData))
            {
                AIActionCooldownDB aiActionCooldownDB = worldState.GetAIActionCooldownDB();
                // The flat block index starts after the spawn evaluation blocks and rises by one
                // per block across all current states, plus the phase offset. Example: spawn count
                // 2, phase offset 5, states with 3 and 1 blocks give indices 7, 8, 9 and 10.
                int evaluationBlockIndexOffset = unitData.SpawnEvaluationBlockIndexCount(unitHandle, worldState);

                // GetCurrentAIStatesRo sets phaseEvaluationBlockIndexOffset, which the loops below
                // add to every lookup.
                foreach (AIState aiState in unitData.GetCurrentAIStatesRo(unitHandle, worldState, statusEffectDbRo, out int phaseEvaluationBlockIndexOffset))
                {
                    foreach (AIEvaluationBlock block in aiState.EvaluationBlocks)
                    {
                        for (int actionIndex = 0; actionIndex < block.GetActions().Count; actionIndex++)
                        {
                            // Only actions that already have a cooldown entry are touched; missing
                            // entries are not created here.
                            if (aiActionCooldownDB.TryGetCooldown(unitHandle, evaluationBlockIndexOffset + phaseEvaluationBlockIndexOffset, actionIndex, out int cooldown))
                            {
                                // The decrement stops at zero: a cooldown of 1 becomes 0, and 0
                                // stays 0, so it never goes negative.
                                if (cooldown > 0)
                                {
                                    cooldown--;
                                    aiActionCooldownDB.SetCooldown(unitHandle, evaluationBlockIndexOffset + phaseEvaluationBlockIndexOffset, actionIndex, cooldown);
                                }
                            }
                        }
                        // The offset advances once per block whether or not any action had a
                        // cooldown. This keeps the indices in step with the counting in
                        // TryGetAIUnitCurrentState and ExecuteSecondPhaseEnemyBlocks.
                        evaluationBlockIndexOffset++;
                    }
                }
            }
        }

        // Reset Turn Counters
        foreach (EntityHandle unitHandle in unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Enemy))
        {
            // Per-turn proc counts are cleared for each enemy before the main enemy phase fires
            // procs again.
            statusEffectDbRo.ClearProcEffectCountsForTurn(unitHandle);
        }

        // All enemies reset their resources every turn
        RefreshResourcesOnTurnStart(combatZoneEntityHandle, Team.Enemy, unitCombatDb, unitResourceDb, combatZoneDbRo, worldStateChanges);
        // Pickup countdowns are advanced last, after all enemy resources are refreshed.
        CountdownTurnsAndUnspawnExpiredPickups(combatZoneEntityHandle, pickupDB, worldEngine, worldStateChanges);
    }

    /// <summary>
    /// Applies the per-unit overload below to every unit of the given team in the zone.
    /// </summary>
    private static void RefreshResourcesOnTurnStart(EntityHandle combatZoneHandle, Team team, UnitCombatDB unitCombatDb, UnitResourceDB unitResourceDb, CombatZoneDB.IReadonly combatZoneDbRo, WorldStateChanges worldStateChanges)
    {
        foreach (EntityHandle unitHandle in unitCombatDb.GetUnitsInCombatZone(combatZoneHandle, team))
        {
            RefreshResourcesOnTurnStart(unitHandle, unitCombatDb, unitResourceDb, combatZoneDbRo, worldStateChanges);
        }
    }

    /// <summary>
    /// Snaps an entity back to its last recorded in-combat position. This happens only when the
    /// zone has a combat state whose current turn phase reports combat as active; otherwise nothing
    /// changes.
    /// </summary>
    public static void RecenterCombatPlayer(WorldState worldState, EntityHandle entityHandle, WorldStateChanges worldStateChanges)
    {
        WorldBoardDB worldBoardDB = worldState.GetWorldBoardDB();
        UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
        UnitResourceDB unitResourceDB = worldState.GetUnitResourceDB();
        CombatZoneDB combatZoneDB = worldState.GetCombatZoneDB();
        EntityHandle combatZoneHandle = unitCombatDB.GetCombatZoneEntityHandle(entityHandle);
        // Both the combat state lookup and the active-phase check must pass; a missing combat
        // state leaves the entity where it is.
        if (combatZoneDB.TryGetCombatStateRo(combatZoneHandle, out CombatState.IReadonly roCombatState) && roCombatState.GetTurnPhaseStateMachineRo().GetCurrentTurnPhase().IsCombatActive())
        {
            FixVec2 lastWorldPositionInCombat = unitCombatDB.GetLastWorldPositionInCombat(entityHandle);
            FixVec2 position = worldBoardDB.GetEntityPosition(entityHandle);
            // Nothing is written and no change is emitted when the entity is already at its last
            // in-combat position.
            if (lastWorldPositionInCombat != position)
            {
                // The goal is cleared and the moving flag reset around the position write, so the
                // entity is left stationary at the restored point.
                worldBoardDB.SetEntityGoalPosition(entityHandle, false, default);
                worldBoardDB.SetEntityPosition(entityHandle, lastWorldPositionInCombat);
                worldBoardDB.SetEntityIsMoving(entityHandle, false);
                worldStateChanges.Add(new WorldStateChangeCombatPlayerRecentered(entityHandle, lastWorldPositionInCombat));
            }
        }
    }

    /// <summary>
    /// Zeroes a stat on the unit and emits a change whose hp field comes from the functional stat
    /// read below, with maxHp from GetUnitMaxHealth and energyShield 0. It then sets mana to its
    /// maximum, tagging both as start-of-turn changes.
    /// </summary>
    public static void RefreshResourcesOnTurnStart(EntityHandle unitEntHandle, UnitCombatDB unitCombatDb, UnitResourceDB unitResourceDb, CombatZoneDB.IReadonly combatZoneDbRo, WorldStateChanges worldStateChanges)
    {
        Team team = unitCombatDb.GetTeam(unitEntHandle);
        // Whether the unit is in active combat is captured once and passed into the emitted
        // change.
        bool isInActiveCombat = unitEntHandle.IsInActiveCombat(unitCombatDb, combatZoneDbRo);
        int bonusHP = unitCombatDb.GetFunctionalStat(unitEntHandle, "nJj1wHLS");
        int maxHP = UnitCombatDBHelper.GetUnitMaxHealth(unitEntHandle, unitCombatDb);

        // Reset passive Energy Shield point
        unitCombatDb.SetStat(unitEntHandle, "A3xbQ1as", 0);
        // The stat is written before the change is appended, so the change describes state that
        // already holds.
        worldStateChanges.Add(new WorldStateChangeModifyHpEnergyShieldStat(unitEntHandle, team, isInActiveCombat, new HpEnergyShield{ hp=bonusHP, maxHp=maxHP, energyShield=0 }, GameplayChangeContext.StartOfCombatTurn));

        // Replenish resources that reset each turn
        unitEntHandle.SetManaToMax(GameplayChangeContext.StartOfCombatTurn, unitCombatDb, unitResourceDb, worldStateChanges);
    }
    #endregion StartTurn

#region Enemy Turn

    /// <summary>
    /// Returns early when combat resolution is detected after the first pass, or when any unit's
    /// evaluation blocks end the battle. In both cases the later passes and the FinalStartOfTurn
    /// procs do not run.
    /// </summary>
    private static void ExecuteTurnPhaseEnemyTurn(int turnIndex, WorldEngine worldEngine, WorldState worldState,
        AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, EntityHandle combatZoneEntityHandle,
        GlobalGameData globalGameData)
    {
        var worldBoardDb = worldState.GetWorldBoardDB();
        var unitCombatDb = worldState.GetUnitCombatDB();
        var statusEffectDbRo = worldState.GetStatusEffectDBRo();
        var aiActionIntentDB = worldState.GetAIActionIntentDB();
        var totemDB = worldState.GetTotemDBRo();
        var combatZoneDbRo = worldState.GetCombatZoneDBRo();
        var scriptableObjectDbRo = worldState.GetScriptableObjectDBRo();
        var navigationRo = worldEngine.GetNavigationRo();

        // Pooled lists are returned when the method's scope ends through the using declarations.
        // occupiedSpaces is rebuilt before each use, while completedMovementOccupiedSpaces is
        // appended to and never cleared here, so it gathers every unit evaluated this turn.
        using var _1 = GenericPools.GetList(out List<FixVec2> resultMovePath);
        using var _2 = GenericPools.GetList(out List<UnitOccupiedSpace> occupiedSpaces);
        using var _3 = GenericPools.GetList(out List<UnitOccupiedSpace> completedMovementOccupiedSpaces);
        using var _4 = GenericPools.GetList(out List<UnitOccupiedSpace> existingThreatOccupiedSpaces);
        FixVec2 combatZonePosition = worldBoardDb.GetEntityPosition(combatZoneEntityHandle);
        Fix combatZoneRadius = combatZoneDbRo.GetFenceRadius(combatZoneEntityHandle);
        // This first fill is replaced before each unit acts; later units need current positions.
        GetOccupiedSpaces(combatZoneEntityHandle, occupiedSpaces, worldState, assetLibrary);
        // The inverse blight radius is computed once for the whole turn from all units, not only
        // those in this zone.
        Fix blightInverseCombatZoneRadius = BlightHelper.GetInverseCombatZoneBlightRadius(
            unitCombatDb.GetUnits(), worldState, assetLibrary);
        using var _5 = GenericPools.GetList(out List<EntityHandle> unitsInCombat, unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Enemy, false, true));
        // Ascending spawn order: a unit with index 0 acts before one with index 3.
        unitsInCombat.Sort((a1, a2) => unitCombatDb.GetSpawnOrderIndex(a1) - unitCombatDb.GetSpawnOrderIndex(a2));
        using var _6 = GenericPools.GetHashSet(out HashSet<EntityHandle> executedUnitsFirstPhase);
        foreach (EntityHandle entHandle in unitsInCombat)
        {
            // The list is a snapshot, so units removed or killed by earlier units in this loop are
            // skipped here without any subphase markers.
            if (unitCombatDb.GetHasEntity(entHandle) && !unitCombatDb.GetIsDead(entHandle))
            {
                if (unitCombatDb.GetIsInBossPhaseTransition(entHandle))
                {
                    executedUnitsFirstPhase.Add(entHandle);
                }

                // Units without resolvable data are skipped before their begin marker and before
                // any procs fire.
                if (!TryGetUnitData(entHandle, scriptableObjectDbRo, assetLibrary, out UnitData unitData))
                {
                    continue;
                }

                // Occupied spaces are rebuilt because earlier units may have moved, died or
                // spawned others.
                occupiedSpaces.Clear();
                GetOccupiedSpaces(combatZoneEntityHandle, occupiedSpaces, worldState, assetLibrary);
                bool skipsPauseOnAction = unitCombatDb.GetSkipsPauseOnAction(entHandle);
                // skipsPauseOnAction is read per unit and carried in its begin marker.
                worldStateChanges.Add(new WorldStateChangeEnemyUnitTurnSubphaseBegin(combatZoneEntityHandle, entHandle, skipsPauseOnAction));
                // Trigger Start Turn procs (this needs to stay at the top for things like reset enemy movement values)
                if (turnIndex == 0)
                {
                    //extra During combat start proc for since the first turn doesn't have a turn start phase
                    ProcAllStatusEffects(entHandle, entHandle, ProcType.DuringCombatStart, 0, null, true, worldEngine,
                        worldState, assetLibrary, worldStateChanges);
                }

                // StartOfTurn procs fire every turn; on turn 0 the DuringCombatStart procs above
                // fire just before them.
                ProcAllStatusEffects(entHandle, entHandle, ProcType.StartOfTurn, 0, null, true, worldEngine, worldState,
                    assetLibrary, worldStateChanges);
                // Clear all on-death Stun statuses at the start of this units action so we can execute not stun Next Turn Intents
                bool initialDead = unitCombatDb.GetIsDead(entHandle);
                // initialDead is taken after the start procs and before stun is cleared. A unit
                // killed by its own start procs therefore skips both kinds of intent, but still
                // gets its end marker.
                DamageHelper.ClearStun(entHandle, GameplayChangeContext.StartOfCombatTurn, worldEngine, worldState,
                    worldStateChanges, assetLibrary);
                // Execute On Next Turn Intents first because they have a fixed target position that was determined
                // at the start of this units last action
                if (!initialDead && aiActionIntentDB.TryGetIntent(entHandle, out AIActionTimingType actionIntentType,
                        out var whenTargetChangedBehavior,
                        out AIActionIntentType intentType, out string abilityGuid, out FixVec2 intentPosition,
                        out bool didHitUnit, out string transitionToStateName, out var onHitUnitToUnitCooldown, out var hitTargetUnitCooldown))
                {
                    // Both regular intents are removed as soon as one is read, whatever its timing
                    // type. An intent whose timing is not OnNextTurn is dropped here without being
                    // played.
                    AIActionIntentDBHelper.RemoveAIUnitRegularIntents(aiActionIntentDB, entHandle, worldStateChanges);

                    if (actionIntentType == AIActionTimingType.OnNextTurn)
                    {
                        // An unknown ability GUID plays nothing, but the death check below still
                        // runs.
                        if (assetLibrary.TryGetData(abilityGuid, out AbilityData nextTurnAbilityData))
                        {
                            // For abilities that move to their target with this range mode, the
                            // stored position is replaced by one recomputed from it. All other
                            // abilities use the stored position as is.
                            if (nextTurnAbilityData.MovesToTarget &&
                                nextTurnAbilityData.GetTargetInfo().GetRangeMode() ==
                                RangeMode.RuhnstoneStraightLineTargetLimit)
                            {
                                intentPosition = TargetSelector.FindTargetLimitTargetPosition(entHandle,
                                    nextTurnAbilityData.GetTargetInfo(),
                                    intentPosition, worldState, worldBoardDb, totemDB, out _);
                            }

                            // didHitUnit is forwarded as the playAnimationIfNoTargetsHit argument.
                            ExecuteOnNextTurnIntent(entHandle, unitData, nextTurnAbilityData, intentPosition,
                                didHitUnit, transitionToStateName, worldEngine, worldState, assetLibrary, worldStateChanges);
                        }

                        // If playing the intent removed or killed the unit, its turn ends here.
                        // Direct attacks and EndOfTurn procs are skipped, and the end marker is
                        // emitted before continuing.
                        if (!unitCombatDb.GetHasEntity(entHandle) || unitCombatDb.GetIsDead(entHandle))
                        {
                            worldStateChanges.Add(new WorldStateChangeEnemyUnitTurnSubphaseEnd(combatZoneEntityHandle, entHandle));
                            continue;
                        }
                    }
                }

                // Occupied spaces are rebuilt again, since the next-turn intent may have moved
                // units.
                occupiedSpaces.Clear();
                GetOccupiedSpaces(combatZoneEntityHandle, occupiedSpaces, worldState, assetLibrary);
                // Now Execute any Direct Attack Intents given to them by evaluation tags in previous turns
                if (!initialDead && 
                    aiActionIntentDB.TryGetDirectAttackIntent(entHandle, out intentType, out abilityGuid, out var team,
                        out var targetFilterMode, out bool hasInterrupted, out didHitUnit,
                        out var chargeDistance, out var chargeMinRange, out var chargeMaxRange, out _, out var forceMovement, out transitionToStateName, out _))
                {
                    // The direct-attack intent is removed before any checks, so it fires at most
                    // once even when the target is missing or out of reach.
                    AIActionIntentDBHelper.RemoveAIUnitDirectAttackIntents(aiActionIntentDB, entHandle, worldStateChanges);

                    if (assetLibrary.TryGetData(abilityGuid, out AbilityData directAttackAbilityData))
                    {
                        FixVec2 attackerPosition = worldBoardDb.GetEntityPosition(entHandle);

                        EntityHandle directTargetEntityHandle =
                            unitCombatDb.GetDirectTargetEntityHandle(entHandle);
                        if (directTargetEntityHandle.IsValid)
                        {
                            FixVec2 directTargetPosition = worldBoardDb.GetEntityPosition(directTargetEntityHandle);
                            // Max move distance depends on the unit and global game data; the
                            // movement radius is the unit's own footprint for path scoring.
                            Fix maxMoveDistance = AIMoveHelper.GetUnitMaxMoveDistance(entHandle, unitCombatDb, globalGameData);
                            Fix movementRadius = unitCombatDb.GetMovementRadius(entHandle);

                            // do chargeMovement
                            var distanceToTarget = (attackerPosition - directTargetPosition).GetSqrMagnitude();
                            // Charging needs forceMovement and a squared distance of at least the
                            // squared min range. Example: with chargeMinRange 3, a squared
                            // distance of 10 passes (10 ≥ 9). The move happens only if a path is
                            // scored and written into resultMovePath.
                            if (forceMovement && distanceToTarget >= FixMath.Square(chargeMinRange) && 
                                GetHighestScoringMovePosition(entHandle, unitData.GetAIMovementBehavior(entHandle, worldState, globalGameData), attackerPosition, 
                                    movementRadius, directTargetPosition, maxMoveDistance, combatZonePosition, combatZoneRadius, chargeMaxRange,
                                    occupiedSpaces, existingThreatOccupiedSpaces, completedMovementOccupiedSpaces,
                                    resultMovePath, blightInverseCombatZoneRadius, worldEngine, worldState, assetLibrary, null))
                            {
                                AIMoveHelper.MovePath(entHandle, resultMovePath, worldEngine, worldState, assetLibrary,
                                    worldStateChanges);
                            }

                            // distanceToTarget was measured before the charge, so the attack check
                            // uses the pre-move distance. Example: chargeDistance 4 and target
                            // radius 1 attack when the squared distance is at most 25, i.e. within
                            // 5 units.
                            if (distanceToTarget <= FixMath.Square(chargeDistance + unitCombatDb.GetTargetingRadius(directTargetEntityHandle)))
                            {
                                // The world command queue is expected to be empty before an
                                // ability is played here.
                                Log.Assert(LogGroups.Gameplay, worldEngine.IsWorldCommandQueueEmpty());

                                // The AI state transition happens before the ability plays, so
                                // effects of the ability see the new state.
                                if (!string.IsNullOrEmpty(transitionToStateName))
                                {
                                    TransitionToNewAIStateImmediately(entHandle, unitData, transitionToStateName, "Direct Attack Intent resolved: " + directAttackAbilityData.DebugName,
                                        unitCombatDb, worldStateChanges);
                                }

                                // The ability is played without cost at the direct target's
                                // position and with its handle, forwarding didHitUnit.
                                AbilityDBHelper.PlayAbilityWithoutCost(entHandle, directAttackAbilityData,
                                    AbilityInUseHandle.Invalid,
                                    null,
                                    null,
                                    directTargetPosition,
                                    directTargetEntityHandle,
                                    didHitUnit,
                                    false,
                                    worldEngine,
                                    worldState,
                                    assetLibrary,
                                    worldStateChanges);

                            }
                        }
                        else
                        {
                            // With no valid direct target, only a warning is logged and no
                            // movement or attack happens.
                            Log.Warning(LogGroups.Gameplay, $"AI (UnitEntityHandle: {entHandle}) was unable to pick a target when triggering direct attack intent for ability: {abilityGuid}");
                        }
                    }
                    else
                    {
                        Log.Warning(LogGroups.Gameplay,
                            $"AI (UnitEntityHandle: {entHandle}) was unable to find ability data with given GUID for direct attack intent: {abilityGuid}");
                    }

                    // Always clear direct target entity handle
                    unitCombatDb.SetDirectTargetEntityHandle(entHandle, EntityHandle.InvalidEntity);
                }

                // EndOfTurn procs fire only for units still present and alive after their intents.
                if (unitCombatDb.GetHasEntity(entHandle) && !unitCombatDb.GetIsDead(entHandle))
                {
                    ProcAllStatusEffects(entHandle, entHandle, ProcType.EndOfTurn, 0, null, true, worldEngine, worldState,
                        assetLibrary, worldStateChanges);
                }
                // Every unit that passed the data check gets an end marker here, even if it died
                // during this pass.
                worldStateChanges.Add(new WorldStateChangeEnemyUnitTurnSubphaseEnd(combatZoneEntityHandle, entHandle));
            }
        }

        // The action stack is resolved once, after every unit in the first pass has acted.
        worldEngine.ResolveActionStack(ActionStackResolutionTrigger.TurnPhaseEnemyTurn, worldState, worldStateChanges);

        worldStateChanges.Add(new WorldStateChangeEnemyTeamTurnSubphaseEnd(combatZoneEntityHandle));

        // The first pass's team subphase is closed and a new one is opened for the evaluation
        // block passes. If CheckForCombatResolution reports true, the method stops right after
        // this.
        worldStateChanges.Add(new WorldStateChangeEnemyTeamTurnSubphaseBegin(combatZoneEntityHandle));
        if (WorldEngineHelper.CheckForCombatResolution(worldEngine, worldState, assetLibrary, worldStateChanges))
        {
            return;
        }

        // Execute the AI blocks of all enemy units, ordered by their boss phase transition
        unitsInCombat.Clear();
        // A fresh snapshot is taken so deaths and spawns from the first pass are reflected.
        using var _7 = GenericPools.GetList(out unitsInCombat,
            unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Enemy, false, true));
        // executedUnits is seeded from the same query, so the final pass only reaches enemies that
        // entered the zone after this point.
        using var _8 = GenericPools.GetHashSet(out HashSet<EntityHandle> executedUnits,
            unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Enemy, false, true));
        // Sorted ascending by boss phase transition index, which is recomputed for both units on
        // every comparison.
        unitsInCombat.Sort((a1, a2) => GetBossPhaseTransitionIndex(unitCombatDb, assetLibrary, scriptableObjectDbRo, a1)
            .CompareTo(GetBossPhaseTransitionIndex(unitCombatDb, assetLibrary, scriptableObjectDbRo, a2)));
        foreach (EntityHandle entHandle in unitsInCombat)
        {
            // Check if we need to transition into the second phase
            if (worldState.GetUnitCombatDB().GetIsInBossPhaseTransition(entHandle) &&
                TryGetUnitData(entHandle, scriptableObjectDbRo, assetLibrary, out var unitData) &&
                unitData.TryGetCurrentPhase(entHandle, worldState, out var currentPhase))
            {
                // A phase transition runs only for units flagged as in transition, with resolvable
                // data and a current phase. The action stack is resolved immediately so the
                // transition's effects land before the unit's blocks run.
                DamageHelper.TransitionToNewPhase(entHandle, worldEngine, worldState, worldStateChanges,
                    assetLibrary, currentPhase, unitData);
                worldEngine.ResolveActionStack(ActionStackResolutionTrigger.TurnPhaseEnemyTurn, worldState,
                    worldStateChanges);
            }

            // The unit is marked executed before its blocks run, so the spawn-order pass below
            // never repeats it.
            executedUnits.Add(entHandle);
            // A false result means the battle was won or lost after this unit, so the rest of the
            // turn is abandoned.
            if (!ExecuteSecondPhaseEnemyBlocks(combatZoneEntityHandle, occupiedSpaces, entHandle, combatZonePosition, combatZoneRadius,
                    existingThreatOccupiedSpaces, completedMovementOccupiedSpaces,
                    worldEngine, worldState, assetLibrary, worldStateChanges))
            {
                return;
            }
        }

        // Execute Regular Ai for rest of enemy units
        unitsInCombat.Clear();
        // The last pass uses spawn order and only handles units absent from executedUnits.
        using var _9 = GenericPools.GetList(out unitsInCombat,
            unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Enemy, false, true));
        unitsInCombat.Sort((a1, a2) =>
            unitCombatDb.GetSpawnOrderIndex(a1).CompareTo(unitCombatDb.GetSpawnOrderIndex(a2)));
        foreach (EntityHandle entHandle in unitsInCombat)
        {
            if (executedUnits.Contains(entHandle))
            {
                continue;
            }

            if (!ExecuteSecondPhaseEnemyBlocks(combatZoneEntityHandle, occupiedSpaces, entHandle, combatZonePosition, combatZoneRadius,
                    existingThreatOccupiedSpaces, completedMovementOccupiedSpaces,
                    worldEngine, worldState, assetLibrary, worldStateChanges))
            {
                return;
            }
        }

        // This end marker closes the team subphase opened before the evaluation block passes,
        // reached only when no unit ended the battle.
        worldStateChanges.Add(new WorldStateChangeEnemyTeamTurnSubphaseEnd(combatZoneEntityHandle));

        // FinalStartOfTurn procs fire for each unit returned for Team.None, after all enemy passes
        // are done.
        foreach (EntityHandle entHandle in unitCombatDb.GetUnitsInCombatZone(combatZoneEntityHandle, Team.None))
        {
            ProcAllStatusEffects(entHandle, entHandle, ProcType.FinalStartOfTurn, 0, null, true, worldEngine,
                worldState, assetLibrary, worldStateChanges);
        }
    }

    /// <summary>
    /// Runs one enemy's current AI state blocks. It returns true to let the caller continue, and
    /// false when the battle is won or lost after this unit, in which case it has already emitted
    /// the team end marker.
    /// </summary>
    private static bool ExecuteSecondPhaseEnemyBlocks(EntityHandle combatZoneEntityHandle, List<UnitOccupiedSpace> existingUnitOccupiedSpaces, EntityHandle entHandle,
        FixVec2 combatZonePosition, Fix combatZoneRadius,
        List<UnitOccupiedSpace> existingThreatOccupiedSpaces,
        List<UnitOccupiedSpace> completedMovementOccupiedSpaces,
        WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary,
        WorldStateChanges worldStateChanges)
    {
        ScriptableObjectDB.IReadonly scriptableObjectDbRo = worldState.GetScriptableObjectDBRo();

        UnitCombatDB unitCombatDb = worldState.GetUnitCombatDB();
        StatusEffectDB.IReadonly statusEffectDbRo = worldState.GetStatusEffectDBRo();
        AIActionCooldownDB aiActionCooldownDB = worldState.GetAIActionCooldownDB();
        AIActionIntentDB aiActionIntentDB = worldState.GetAIActionIntentDB();
        WorldBoardDB.IReadonly worldBoardDb = worldState.GetWorldBoardDBRo();
        // Global game data is loaded here because this method is also the entry point for the
        // later passes, which are not given it.
        GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
        CombatZoneDB combatZoneDbRo = worldState.GetCombatZoneDB();

        // The caller's occupied-space list is cleared and rebuilt so it reflects moves made by
        // units that ran earlier.
        existingUnitOccupiedSpaces.Clear();
        GetOccupiedSpaces(combatZoneEntityHandle, existingUnitOccupiedSpaces, worldState, assetLibrary);
        bool found = TryGetUnitData(entHandle, scriptableObjectDbRo, assetLibrary, out var unitData);
        if (!found)
        {
            // Without unit data, no begin or end marker is emitted and the caller keeps going.
            return true;
        }
        
        bool skipsPauseOnAction = unitCombatDb.GetSkipsPauseOnAction(entHandle);
        worldStateChanges.Add(new WorldStateChangeEnemyUnitTurnSubphaseBegin(combatZoneEntityHandle, entHandle, skipsPauseOnAction));
        // A removed or dead unit gets a begin and end marker back to back and is otherwise
        // skipped.
        if (!unitCombatDb.GetHasEntity(entHandle) || unitCombatDb.GetIsDead(entHandle))
        {
            worldStateChanges.Add(new WorldStateChangeEnemyUnitTurnSubphaseEnd(combatZoneEntityHandle, entHandle));
            return true;
        }
        
        if (found)
        {
            // The same spawn block count used by the cooldown decrement is added here, so
            // execution records line up with those cooldowns.
            int evaluationBlockIndexOffset = unitData.SpawnEvaluationBlockIndexCount(entHandle, worldState);

            if (TryGetAIUnitCurrentState(
                    entHandle,
                    unitData,
                    worldState,
                    statusEffectDbRo,
                    out string currentUnitAIStateName,
                    out AIState value,
                    out int evaluationBlockIndexRelativeOffset))
            {
                // The movement behavior is resolved per unit, then the current state's blocks run
                // at the combined flat offset: spawn count plus phase offset plus blocks of
                // earlier states.
                var behavior = unitData.GetAIMovementBehavior(entHandle, worldState, globalGameData);

                // Execute the evaluation blocks of the current state
                ExecuteEvaluationBlocks(entHandle, unitData, behavior,
                    value.EvaluationBlocks, evaluationBlockIndexOffset + evaluationBlockIndexRelativeOffset, false,
                    combatZonePosition, combatZoneRadius, existingUnitOccupiedSpaces, existingThreatOccupiedSpaces,
                    completedMovementOccupiedSpaces, unitCombatDb,
                    aiActionCooldownDB, aiActionIntentDB, worldBoardDb, worldEngine, worldState, assetLibrary,
                    globalGameData, worldStateChanges);

                // Refresh Unit's occupied space (because the unit's position may have changed)
                FixVec2 position = worldBoardDb.GetEntityPosition(entHandle);
                // The movement radius is used as the footprint recorded for later units.
                Fix radius = unitCombatDb.GetMovementRadius(entHandle);
                var unitOccupiedSpace = new UnitOccupiedSpace(entHandle, position, radius, unitData.Guid);

                // The unit's post-move footprint is appended so units evaluated later this turn
                // can account for it.
                completedMovementOccupiedSpaces.Add(unitOccupiedSpace);
            }
            else
            {
                // If no state matches, no blocks run and no footprint is recorded, but the end
                // marker and the win or loss check still follow.
                Log.Warning(LogGroups.Gameplay, $"Was unable to find state that matched the current state: \"{currentUnitAIStateName}\" for the AI unit: {entHandle}");
            }
        }

        worldStateChanges.Add(new WorldStateChangeEnemyUnitTurnSubphaseEnd(combatZoneEntityHandle, entHandle));
        // Win and loss are checked after every unit, so a battle can end midway through a pass.
        if (WorldEngineHelper.IsWinConditionMet(combatZoneEntityHandle, combatZoneDbRo, unitCombatDb, scriptableObjectDbRo, assetLibrary) ||
            WorldEngineHelper.HasLostBattle(combatZoneEntityHandle, unitCombatDb))
        {
            worldStateChanges.Add(new WorldStateChangeEnemyTeamTurnSubphaseEnd(combatZoneEntityHandle));
            return false;
        }

        return true;
    }
    
    #endregion Enemy Turn
    
    #region AI Helper
    
    /// <summary>
    /// Finds the AI state a unit is in and how many evaluation blocks come before it. The offset
    /// starts at the phase offset and adds each earlier state's block count. Example: phase offset
    /// 4 and states A (2 blocks) and B (3 blocks) give offset 6 when the current state is B.
    /// </summary>
    private static bool TryGetAIUnitCurrentState(
        EntityHandle unitHandle,
        UnitData unitData,
        WorldState.IReadonly worldStateRo,
        StatusEffectDB.IReadonly statusEffectDbRo,
        out string currentUnitAIStateName,
        out AIState value,
        out int evaluationBlockIndexOffset)
    {
        var foundAIState = false;
        value = null;
        evaluationBlockIndexOffset = 0;
        UnitCombatDB.IReadonly unitCombatDb = worldStateRo.GetUnitCombatDBRo();
        currentUnitAIStateName = unitCombatDb.GetCurrentAIState(unitHandle);
        // A null or empty stored state name selects the first available state, with only the phase
        // offset.
        bool startingAIStateName = string.IsNullOrEmpty(currentUnitAIStateName);
        
        // Invalid entity so nothing to evaluate
        if (!unitCombatDb.GetHasEntity(unitHandle))
        {
            // For a missing entity this returns false with value null and offset 0, though the
            // state name has already been read.
            return false;
        }
        
        // First find how many offset we need on the databaseAction evaluation blocks in the states above the current state to know where to start the ExecutionRecord tracking on the database
        // Then find the correct state to start evaluating, because that is what the unit is currently at
        IReadOnlyList<AIState> availableStates = unitData.GetCurrentAIStatesRo(unitHandle, worldStateRo, statusEffectDbRo, out int currentAIPhaseEvaluationBlockIndexOffset);
        // The phase offset places the search after blocks belonging to other phases.
        evaluationBlockIndexOffset += currentAIPhaseEvaluationBlockIndexOffset; //init offset by current ai phase
        foreach (AIState state in availableStates)
        {
            if (startingAIStateName || state.Name == currentUnitAIStateName)
            {
                value = state;
                foundAIState = true;
                break;
            }
            else
            {
                // Each state before the match adds its block count. If nothing matches, the method
                // returns false with the sum of all blocks.
                evaluationBlockIndexOffset += state.EvaluationBlocks.Count;
            }
        }
        return foundAIState;
    }

    /// <summary>
    /// Check if the intent is still valid and then execute the ability
    /// </summary>
    private static void ExecuteOnNextTurnIntent(EntityHandle entHandle, UnitData unitData, AbilityData nextTurnAbilityData, FixVec2 nextTurnIntentTargetPos, bool playAnimationIfNoTargetsHit, string transitionToStateName,
        WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
    {
        // The world command queue is expected to be empty before the ability is played.
        Log.Assert(LogGroups.Gameplay, worldEngine.IsWorldCommandQueueEmpty());

        if (!string.IsNullOrEmpty(transitionToStateName))
        {
            TransitionToNewAIStateImmediately(entHandle, unitData, transitionToStateName, "Next Turn Intent resolved: " + nextTurnAbilityData.DebugName,
                worldState.GetUnitCombatDB(), worldStateChanges);
        }

        // After any AI state transition, the ability is played without cost at the stored target
        // position, passing null as the target entity handle.
        AbilityDBHelper.PlayAbilityWithoutCost(entHandle, nextTurnAbilityData,
            AbilityInUseHandle.Invalid,
            null,
            null,
            nextTurnIntentTargetPos,
            null,
            playAnimationIfNoTargetsHit,
            false,
            worldEngine,
            worldState,
            assetLibrary,
            worldStateChanges);
    }
    
    #endregion AI Helper
}
}
