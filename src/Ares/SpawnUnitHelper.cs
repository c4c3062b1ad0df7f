/*
 * Creates, sets up, respawns and removes units in the world state, recording each visible change
 * in WorldStateChanges. SpawnUnitOrSwappedUnits may replace a unit with mutator swap units, and
 * each spawn goes through SpawnUnit. SpawnUnit can first move the position with
 * FindValidSpawnPosition, then adds the entity, stores its combat fields and calls
 * SetupUnitWhenSpawning. SetupUnitWhenSpawning scales enemies by challenge rating, player count
 * and difficulty suffixes, emits an added or respawned event, and applies mutators, blight and
 * status effects. A respawn is meant to call ClearUnitForRespawn first, which resets the unit and
 * fills the list of removed status effects that SetupUnitWhenSpawning can take back to restore
 * them.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.Navigation;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldGen;
using LansaLix.Ares.WorldHandle;
using LansaLix.SharedDataLoader;
using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stateless helpers: every method reads and writes only the WorldState, AssetLibrary and
    /// WorldStateChanges it is given, so the caller decides which world is changed.
    /// </summary>
    public static class SpawnUnitHelper
    {
        /// <summary>
        /// When a stage mutator swaps this unit type, the original unit is not spawned; instead
        /// each swap entry spawns EnemyCount copies of its replacement at the same position and
        /// rotation. An entry with an EnemyCount of 0 spawns nothing. The entity handles are not
        /// returned, so a caller that needs them must use SpawnUnit directly.
        /// </summary>
        public static void SpawnUnitOrSwappedUnits(FixVec2 worldPositionOrigin, FixVec2 worldPosition, Fix rotation, Team team, string scriptableObjectGuid, bool isSpawningInBattle,
            CombatEncounterEnemyScalingModel scalingModel, int chunkLayerOfUnit, int groupSuffixIndex, bool isInitialWave, bool prespawn, bool findValidSpawnPosition,
            bool executeSpawnAIBlock, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, bool wasSpawnedFromAbility = false)
        {
            if (StageMutatorHelper.TrySwapMutatorUnit(scriptableObjectGuid, out var unitSwapData, worldState, assetLibrary))
            {
                foreach (StageMutatorUnitSwapData unit in unitSwapData)
                {
                    // Every copy gets the same parameters, so with findValidSpawnPosition false
                    // all copies of a swap stack on the one worldPosition.
                    for (int i = 0; i < unit.EnemyCount; i++)
                    {
                        SpawnUnit(worldPositionOrigin, worldPosition, rotation, team, unit.ReplacementEnemyDataId, isSpawningInBattle,
                            scalingModel, chunkLayerOfUnit, groupSuffixIndex, isInitialWave, prespawn, findValidSpawnPosition, executeSpawnAIBlock, worldEngine,
                            worldState, assetLibrary, worldStateChanges, wasSpawnedFromAbility);
                    }
                }
            }
            else
            {
                SpawnUnit(worldPositionOrigin, worldPosition, rotation, team, scriptableObjectGuid, isSpawningInBattle,
                    scalingModel, chunkLayerOfUnit, groupSuffixIndex, isInitialWave, prespawn, findValidSpawnPosition, executeSpawnAIBlock, worldEngine,
                    worldState, assetLibrary, worldStateChanges, wasSpawnedFromAbility);
            }
        }

        /// <summary>
        /// Returns the handle of the new unit. The combat fields written right after AddUnit must
        /// be in place before SetupUnitWhenSpawning runs, because that method reads the scaling
        /// model, chunk layer and group suffix index back from the UnitCombatDB rather than from
        /// its parameters.
        /// </summary>
        public static EntityHandle SpawnUnit(FixVec2 worldPositionOrigin, FixVec2 worldPosition, Fix rotation, Team team, string scriptableObjectGuid, bool isSpawningInBattle,
            CombatEncounterEnemyScalingModel scalingModel, int chunkLayerOfUnit, int groupSuffixIndex, bool isInitialWave, bool prespawn, bool findValidSpawnPosition,
            bool executeSpawnAIBlock, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges, bool wasSpawnedFromAbility = false)
        {
            // Moving the position happens before the rotation is derived, so the facing is
            // computed from the final spot.
            if (findValidSpawnPosition)
            {
                // Multiplier on the unit's spawn radius for the nearby random search; for example,
                // a spawn radius of 1.5 gives random tries up to 6 away from worldPosition.
                int spawnUnitRadiusBufferMultiplier = 4;
                // Uses the world's shared RNG, so each random try here also advances the RNG for
                // everything that draws from it later.
                worldPosition = FindValidSpawnPosition(worldPosition, scriptableObjectGuid, spawnUnitRadiusBufferMultiplier, worldState.GetRNG(), worldEngine.GetNavigationRo(), worldState, assetLibrary);
            }

            // A rotation of exactly zero counts as unset here: only then, and only for a
            // non-prespawned unit spawning in battle, is it replaced with an angle from a player
            // to the unit.
            if (isSpawningInBattle && !prespawn && rotation == Fix.Zero)
            {
                // Only the first active combat zone is used, even if the unit stands in another
                // one.
                EntityHandle combatZoneHandle = worldState.GetCombatZoneDBRo().GetFirstActiveCombatZone();
                if (combatZoneHandle.IsValid)
                {
                    FixVec2 playerPosition = WorldBoardHelper.GetRandomPlayerPositionInCombatZone(combatZoneHandle, worldState);
                    FixVec2 combatZoneToUnit = worldPosition - playerPosition;
                    // A unit that sits exactly on the chosen player position gives a zero vector,
                    // so it keeps rotation zero.
                    if (combatZoneToUnit != FixVec2.Zero)
                        rotation = FixMath.CombatZoneAngle(combatZoneToUnit);
                }
            }

            EntityHandle entityHandle = EntityDBHelpers.AddUnit(worldEngine, worldState, assetLibrary, worldPositionOrigin, worldPosition, rotation, team, scriptableObjectGuid, worldStateChanges, out var unitData);

            // The wasSpawnedDuringCombat flag takes the isSpawningInBattle argument as given, not
            // whether the position lies inside a combat zone.
            worldState.GetUnitCombatDB().SetWasSpawnedDuringCombat(entityHandle, isSpawningInBattle);
            worldState.GetUnitCombatDB().SetScalingModel(entityHandle, scalingModel);
            worldState.GetUnitCombatDB().SetChunkLayer(entityHandle, chunkLayerOfUnit);
            worldState.GetUnitCombatDB().SetGroupSuffixIndex(entityHandle, groupSuffixIndex);

            // isRespawning is false and there is no list of removed status effects, so setup emits
            // WorldStateChangeUnitAdded and restores nothing.
            SetupUnitWhenSpawning(entityHandle, worldPosition, worldPositionOrigin, rotation, false, isSpawningInBattle,
                isInitialWave, prespawn, executeSpawnAIBlock, null, worldEngine, worldState, assetLibrary, worldStateChanges, wasSpawnedFromAbility);

            return entityHandle;
        }

        /// <summary>
        /// Resets an existing unit for a respawn without creating a new entity. Effects removed
        /// here are added to removedStatusEffectsToRespawnOut, which has the shape
        /// SetupUnitWhenSpawning takes to add them back. If the unit has no scriptable object guid
        /// or no UnitData, it returns before changing anything.
        /// </summary>
        public static void ClearUnitForRespawn(EntityHandle entityHandle, FixVec2 spawnPosition, List<RemovedStatusEffectInfo> removedStatusEffectsToRespawnOut, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            WorldBoardDB worldBoardDB = worldState.GetWorldBoardDB();
            CombatZoneDB.IReadonly combatZoneDBRo = worldState.GetCombatZoneDBRo();
            CharacterClassDB characterClassDB = worldState.GetCharacterClassDB();

            if (!worldState.GetScriptableObjectDBRo().TryGetGuid(entityHandle, out var unitDataId))
                return;

            if (!assetLibrary.TryGetData(unitDataId, out UnitData unitDataToReturnTo))
                return;

            // Set combat zone
            EntityHandle combatZoneEntityHandle = WorldEngineHelper.GetCombatZoneContainingPoint(spawnPosition, combatZoneDBRo, worldBoardDB, CombatZone.CombatZoneRadius.TriggerRadius);
            // The combat zone is chosen from the spawn position using the trigger radius; if no
            // zone contains the point, the handle is invalid and the unit is treated as outside
            // combat.
            unitCombatDB.SetCombatZoneEntityHandle(entityHandle, combatZoneEntityHandle);
            // Clears the death bookkeeping so the next death can trigger its effects and create a
            // respawn orb again.
            unitCombatDB.SetHasTriggeredDeathEffects(entityHandle, false);
            unitCombatDB.SetHasRespawnOrb(entityHandle, false);
            unitCombatDB.ClearActionThatCausedDeath(entityHandle);
            // The InCombat collision flag follows the zone lookup above, so it is set only when a
            // zone was found.
            worldBoardDB.SetEntityCollisionFilterFlag(entityHandle, CollisionFilterFlags.InCombat, combatZoneEntityHandle.IsValid);

            // Player reset position
            Team team = unitCombatDB.GetTeam(entityHandle);
            // Living enemies keep their current position and rotation; every other unit, and any
            // dead enemy, goes back to spawnPosition with the world generation spawn rotation.
            if (!team.HasFlag(Team.Enemy) || unitCombatDB.GetIsDead(entityHandle))
            {
                FixVec2 backToBaseUnitPosition = spawnPosition;
                Fix backToBaseRotationZ = worldState.GetWorldGenerationDBRo().GetSpawnRotation();
                worldBoardDB.SetEntityPosition(entityHandle, backToBaseUnitPosition);
                worldBoardDB.SetEntityRotation(entityHandle, backToBaseRotationZ);
                // The last in-combat position is reset as well, so older combat position data does
                // not carry over into the respawn.
                unitCombatDB.SetLastWorldPositionInCombat(entityHandle, backToBaseUnitPosition);
            }

            // Restores the collision shape from the unit data, which replaces any collision a
            // status effect or other change left behind.
            worldBoardDB.SetEntityCollision(entityHandle, unitDataToReturnTo.GetCollisionData());

            // Reset resources
            UnitResourceDB unitResourceDB = worldState.GetUnitResourceDB();
            // Walks every ResourceType value and sets each one except NONE to 0 with the Respawn
            // context, so a newly added resource type is reset without changing this loop.
            foreach (object resourceTypeObj in Enum.GetValues(typeof(ResourceType)))
            {
                ResourceType resourceType = (ResourceType)resourceTypeObj;
                if (resourceType != ResourceType.NONE)
                    UnitResourceDBHelper.SetResource(unitResourceDB, unitCombatDB, entityHandle, resourceType, 0, true, GameplayChangeContext.Respawn, worldStateChanges);
            }

            // The returned global game data is not stored or used in this method.
            assetLibrary.GetOrLoadGlobalGameData();

            // Remove all status effects
            StatusEffectHelper.RemoveAllStatusEffects(entityHandle, removedStatusEffectsToRespawnOut, worldEngine, worldState, assetLibrary, worldStateChanges);

            // Reset stats
            unitCombatDB.ClearStats(entityHandle);
            // The order matters: stats are cleared, then the base stat entries from the unit data
            // are set, and only then is the max value computed from those fresh stats.
            unitCombatDB.SetInitialStats(entityHandle, unitDataToReturnTo.StatEntries);
            int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(entityHandle, unitCombatDB);
            // The stat "nJj1wHLS" is set to the value GetUnitMaxHealth computes from the fresh
            // stats, and "A3xbQ1as" is zeroed.
            unitCombatDB.SetStat(entityHandle, "nJj1wHLS", maxHealth);
            unitCombatDB.SetStat(entityHandle, "A3xbQ1as", 0);

            // Team is read once above, before any reset, and the same value decides both the
            // position reset and the enemy flag passed when default effects are re-added.
            bool isEnemyTeam = team.HasFlag(Team.Enemy);

            // Default status effects from the unit data are added again after
            // RemoveAllStatusEffects, each with the unit as its own source and with the stack
            // count from its entry.
            foreach (StatusEffectEntryData defaultStatusEffect in unitDataToReturnTo.GetDefaultStatusEffects())
            {
                StatusEffectHelper.AddStatusEffect(entityHandle, entityHandle, defaultStatusEffect.StackCount, -1, EntityHandle.InvalidEntity, defaultStatusEffect.StatusEffectData, null, worldEngine, worldState, assetLibrary, worldStateChanges, isEnemyTeam);
            }

            // Only units that have a character class record get their class setup applied again;
            // other units skip this step.
            if (characterClassDB.GetHasEntity(entityHandle))
            {
                CharacterClassDBHelper.SetupUnitFromCharacterClass(entityHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
            }
        }

        /// <summary>
        /// Shared final setup for new and respawned units, run after the entity and its combat
        /// fields exist. It reads team, combat zone, scaling model, chunk layer and group suffix
        /// index from the UnitCombatDB, so those must already be stored. If no UnitData is found
        /// for the unit's guid it returns before emitting any change event. The executeSpawnAIBlock
        /// argument is only a request: the combat zone's turn phase decides whether it is kept.
        /// </summary>
        public static void SetupUnitWhenSpawning(EntityHandle entUnitHandle, FixVec2 spawnPosition, FixVec2 initialPosition, Fix rotation,
            bool isRespawning, bool isSpawningInBattle, bool isInitialWave, bool prespawn, bool executeSpawnAIBlock,
            List<RemovedStatusEffectInfo> removedStatusEffectsToRespawn, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges, bool wasSpawnedFromAbility = false)
        {
            // The whole setup is timed as one profiling sample named SetupUnitWhenSpawning.
            using (new ProfilingUtils.Sample("SetupUnitWhenSpawning"))
            {
                var unitDB = worldState.GetUnitCombatDB();
                var combatZoneDB = worldState.GetCombatZoneDB();
                var worldBoardDB = worldState.GetWorldBoardDB();
                var aiCooldownDB = worldState.GetAIActionCooldownDB();
                var statusEffectDB = worldState.GetStatusEffectDB();
				var aiIntentDB = worldState.GetAIActionIntentDB();
				var invenDB = worldState.GetInventoryDB();
                var rng = worldState.GetRNG();
                var scriptableObjectDBRo = worldState.GetScriptableObjectDBRo();
                GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
                var worldGenDBRo = worldState.GetWorldGenerationDBRo();
                var charClassDBRo = worldState.GetCharacterClassDBRo();
                var equipmentDBRo = worldState.GetEquipmentDBRo();

				// These values are read before any scaling or effects below, so the change event
				// carries the team and combat zone the unit had on entry.
				Team team = unitDB.GetTeam(entUnitHandle);
                EntityHandle combatZoneHandle = unitDB.GetCombatZoneEntityHandle(entUnitHandle);
                bool isInActiveCombat = CombatZoneDBHelper.IsInActiveCombat(entUnitHandle, unitDB, combatZoneDB);
                CombatEncounterEnemyScalingModel scalingModel = unitDB.GetScalingModel(entUnitHandle);

                int chunkLayerOfUnit = unitDB.GetChunkLayer(entUnitHandle);
                int groupSuffixIndex = unitDB.GetGroupSuffixIndex(entUnitHandle);
                Fix targetingRadius = unitDB.GetTargetingRadius(entUnitHandle);
                Fix movementRadius = unitDB.GetMovementRadius(entUnitHandle);

                // A missing guid becomes an empty string, which then fails the UnitData lookup and
                // ends setup early.
                string unitDataId = scriptableObjectDBRo.TryGetGuid(entUnitHandle, out var id, false)
                    ? id
                    : string.Empty;

                if (!assetLibrary.TryGetData(unitDataId, out UnitData unitData))
                    return;

                // Prespawned units get collision disabled at once, before any effects or AI below
                // run.
                if (prespawn)
                {
                    // Disable collision for prespawned enemies immediately
                    worldBoardDB.SetEntityCollisionFilterFlag(entUnitHandle, CollisionFilterFlags.Disabled, true);
                }

                bool isEnemyTeam = team.HasFlag(Team.Enemy);

                string currentStageGuid = worldGenDBRo.GetStageGuid();

                // Enemy scaling runs in a fixed order: challenge rating scaling, difficulty status
                // effects, player count scaling, then the suffix and affix status effects. The
                // multipliers act on the stats as they stand, so each later multiplier applies on
                // top of the earlier ones.
                if (entUnitHandle.IsValid && isEnemyTeam)
                {
                    int challengeRating = worldGenDBRo.GetStageChallengeRating();
                    ApplyChallengeRating(entUnitHandle, challengeRating, worldEngine, worldState, assetLibrary, worldStateChanges);
                    DifficultyHelper.AddEnemyDifficultyStatusEffects(entUnitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                    int maxPlayerCount = worldGenDBRo.GetMaxPlayerCount();
                    ApplyPlayerCountBalanceScaling(entUnitHandle, maxPlayerCount, currentStageGuid, scalingModel, worldEngine, worldState, assetLibrary, worldStateChanges);

                    // difficultySuffixIndex is filled by GetDifficultyTierData but not used
                    // afterwards; only the tier data is passed on.
                    DifficultyTierData difficultyTierData = DifficultyHelper.GetDifficultyTierData(globalGameData, worldGenDBRo.GetRunDifficultyLevel(),  out int difficultySuffixIndex);
                    ApplyChallengeRatingSuffixStatusEffects(entUnitHandle, challengeRating, chunkLayerOfUnit, scalingModel, groupSuffixIndex, unitData.IsAffixBoss(), difficultyTierData, globalGameData,
                        rng, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                // Read after all enemy scaling, so the added or respawned event reports the scaled
                // starting values; the assert requires a zero energy shield at this point.
                HpEnergyShield startingHpEnegyShield = UnitCombatDBHelper.GetHpEnergyShieldStats(entUnitHandle, unitDB);
                Log.Assert(LogGroups.Gameplay, startingHpEnegyShield.energyShield == 0, "Can't have energy shield on spawn");


                CharacterClassType characterClassType = CharacterClassDBHelper.GetCharacterClassType(entUnitHandle, charClassDBRo, assetLibrary);
                string currentAIState = unitDB.GetCurrentAIState(entUnitHandle);
                FixColor3 bodyTint = CharacterAppearanceHelper.GetCharacterBodyTint(entUnitHandle, invenDB, globalGameData);
                HairTints hairTints = CharacterAppearanceHelper.GetCharacterHairTints(entUnitHandle, invenDB, globalGameData);
                IEnumerable<CharacterFaceDecalPlacement> faceDecals = CharacterAppearanceHelper.GetCharacterFaceDecals(entUnitHandle, invenDB, globalGameData);

                // Exactly one event is emitted: a respawn event for a respawning unit, otherwise
                // an added event that also carries the unit data, positions, rotation, radii,
                // appearance tints and decals, and the wave and prespawn flags.
                if (isRespawning)
                {
                    worldStateChanges.Add(new WorldStateChangeUnitRespawned(entUnitHandle, combatZoneHandle, team, isInActiveCombat, characterClassType, currentAIState, startingHpEnegyShield, GameplayChangeContext.Respawn));
                }
                else
                {
                    worldStateChanges.Add(new WorldStateChangeUnitAdded(unitData, entUnitHandle, combatZoneHandle, characterClassType, team, spawnPosition, initialPosition, rotation, targetingRadius, movementRadius, currentAIState, startingHpEnegyShield, bodyTint, hairTints, faceDecals, isInitialWave, prespawn));
                }

                // The requested spawn AI block survives only in some turn phases. Before combat
                // and during the player's turn it is turned off; at player turn end and enemy turn
                // start the caller's value is kept; during the enemy turn the unit data's
                // AllowEnemyTurnImmediateIntentForGroundGunk flag replaces it. Any other phase, an
                // invalid zone or a zone with no combat state turns it off.
                if (combatZoneHandle.IsValid && combatZoneDB.TryGetCombatStateRo(combatZoneHandle, out var combatState))
                {
                    switch (combatState.GetTurnPhaseStateMachineRo().GetCurrentTurnPhase())
                    {
                        case TurnPhase.PreCombat:
                        case TurnPhase.CombatInit:
                        case TurnPhase.PlayerTurnStart:
                        case TurnPhase.PlayerTurn:
                            executeSpawnAIBlock = false;
                            break;
                        case TurnPhase.PlayerTurnEnd:
                        case TurnPhase.EnemyTurnStart:
                            break;
                        case TurnPhase.EnemyTurn:
                            executeSpawnAIBlock = unitData.AllowEnemyTurnImmediateIntentForGroundGunk;
                            break;
                        default:
                            executeSpawnAIBlock = false;
                            break;
                    }
                }
                else
                {
                    executeSpawnAIBlock = false;
                }

                // Runs the unit's mid-turn spawn evaluation blocks against the current occupied
                // spaces of its combat zone, using the zone's position as center and its fence
                // radius as bounds.
                if (executeSpawnAIBlock && entUnitHandle.IsValid)
                {
                    FixVec2 combatZoneCenter = worldBoardDB.GetEntityPosition(combatZoneHandle);
                    Fix combatZoneRadius = combatZoneDB.GetFenceRadius(combatZoneHandle);
                    // The occupied spaces list comes from a pool and is only valid inside this
                    // using block.
                    using (GenericPools.GetList<UnitOccupiedSpace>(out var outOccupiedSpaces))
                    {
                        CombatEngineHelper.GetOccupiedSpaces(combatZoneHandle, outOccupiedSpaces, worldState, assetLibrary);
                        CombatEngineHelper.ExecuteEvaluationBlocks(entUnitHandle, unitData, unitData.GetAIMovementBehavior(entUnitHandle, worldState, globalGameData), unitData.GetMidTurnSpawnEvaluationBlocks(entUnitHandle, worldState), 0, true, combatZoneCenter, combatZoneRadius, outOccupiedSpaces, null, null, unitDB, aiCooldownDB, aiIntentDB, worldBoardDB, worldEngine, worldState, assetLibrary, globalGameData, worldStateChanges);
                    }
                }

                // The team must be exactly Friendly to skip mutators; a team value with other
                // flags set still gets them. Mutators run before blight and tiered effects because
                // they can add status effects of their own.
                if (unitDB.GetTeam(entUnitHandle) != Team.Friendly)
                {
                    // Set Mutators first since mutators apply status effects
                    WorldGenerationHelper.ApplyAllMutatorsToUnit(entUnitHandle, assetLibrary, worldEngine, worldState, worldStateChanges);
                }

                BlightHelper.ApplyBlightToNewlySpawnedUnit(entUnitHandle, combatZoneHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                WorldGenerationHelper.ApplyTieredStatusEffectsToNewlySpawnedUnits(entUnitHandle, combatZoneHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                // A unit spawned by an ability gets the known spawned-from-ability status effect
                // with one stack, but only if the asset library can resolve its data id.
                if (wasSpawnedFromAbility)
                {
                    if (assetLibrary.TryGetData<StatusEffectData>(globalGameData.GetKnownStatusEffectsData().UnitWasSpawnedFromAbilityStatusEffectDataId, out var spawnedFromAbilityStatusEffect))
                    {
                        StatusEffectHelper.AddStatusEffect(entUnitHandle, entUnitHandle, 1, -1, EntityHandle.InvalidEntity, spawnedFromAbilityStatusEffect, null, worldEngine, worldState, assetLibrary, worldStateChanges);
                    }
                }

                // Restores the status effects taken off by ClearUnitForRespawn. Entries with no
                // state, or whose data id no longer resolves, are skipped. Effects that came from
                // equipment are added back bound to the same equipment handle; the rest are added
                // by data id with the same number of stacks that were removed.
                if (removedStatusEffectsToRespawn != null)
                {
                    foreach (RemovedStatusEffectInfo removedStatusEffectInfo in removedStatusEffectsToRespawn)
                    {
                        Log.Assert(LogGroups.Gameflow, removedStatusEffectInfo.statusEffectState != null);
                        if (removedStatusEffectInfo.statusEffectState != null && assetLibrary.TryGetData(removedStatusEffectInfo.statusEffectState.StatusDataId, out StatusEffectData respawnedStatusEffectData))
                        {
                            EntityHandle equipmentHandle = removedStatusEffectInfo.statusEffectState.ContextEquipmentHandle;
                            if (equipmentHandle.IsValid)
                            {
                                StatusEffectHelper.AddStatusEffectForEquipment(entUnitHandle, entUnitHandle, equipmentHandle, removedStatusEffectInfo.stacksRemoved, -1, EntityHandle.InvalidEntity, respawnedStatusEffectData, null, worldEngine, worldState, assetLibrary, worldStateChanges);
                            }
                            else
                            {
                                StatusEffectHelper.AddStatusEffect(entUnitHandle, entUnitHandle, removedStatusEffectInfo.stacksRemoved, removedStatusEffectInfo.statusEffectState.StatusDataId, null, out Handle<StatusEffect> newEffect, out _, out _, worldEngine, worldState, assetLibrary, worldStateChanges);

                                // The dynamic stat status effect is special: its stat values live
                                // on the removed state, so each stored dynamic stat is attached to
                                // the new effect and also applied to the unit as a stat delta,
                                // since adding the effect by id alone does not bring them back.
                                if (removedStatusEffectInfo.statusEffectState.StatusDataId == globalGameData.DynamicStatStatusEffectGuid)
                                {
                                    foreach (StatusEffectDynamicStat dynamicStat in removedStatusEffectInfo.statusEffectState.DynamicStats)
                                    {
                                        statusEffectDB.AddDynamicStatToStatusEffect(entUnitHandle, newEffect, new StatusEffectDynamicStat(dynamicStat.StatValue, dynamicStat.StatDataGuid));
                                        StatHelper.ModifyStatDelta(entUnitHandle, dynamicStat.StatDataGuid, dynamicStat.StatValue, GameplayChangeContext.StatusEffectAdded, worldEngine, worldState, assetLibrary, worldStateChanges);
                                    }
                                }
                            }
                        }
                    }
                }

                // On respawn the stats from equipped items are applied again as deltas. Only items
                // in an active equipment location that have an equipment record count, and both
                // their fixed stat entries and their dynamic stats are added.
                if (isRespawning)
                {
                    var invenDBRo = worldState.GetInventoryDBRo();
                    foreach (var invHandle in invenDBRo.GetInventoryStates(entUnitHandle))
                    {
                        if (InventoryLocationTypeHelper.IsActiveEquipmentLocation(invenDBRo.GetInventoryLocation(entUnitHandle, invHandle).Type))
                        {
                            EntityHandle itemEntityHandle = invenDBRo.GetItemEntityHandle(entUnitHandle, invHandle);
                            if (equipmentDBRo.GetHasEntity(itemEntityHandle))
                            {
                                var statEntryList = equipmentDBRo.GetStatEntryListState(itemEntityHandle);
                                foreach (var statEntry in statEntryList.GetStatEntriesEnumerableRo())
                                {
                                    StatHelper.ModifyStatDelta(entUnitHandle, statEntry.StatDataGuid, statEntry.StatValue,
                                        GameplayChangeContext.Respawn, worldEngine, worldState, assetLibrary, worldStateChanges);
                                }

                                foreach (var dynamicStat in equipmentDBRo.GetEquipmentDynamicStats(itemEntityHandle).GetDynamicStatsRo())
                                {
                                    StatHelper.ModifyStatDelta(entUnitHandle, dynamicStat.StatDataGuid, dynamicStat.StatValue,
                                        GameplayChangeContext.Respawn, worldEngine, worldState, assetLibrary, worldStateChanges);
                                }
                            }
                        }
                    }

                    // Trinkets are not inventory items, so we need to restore them separately
                    TrinketsHelper.RestoreTrinketStatsOnRespawn(entUnitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                // Instantiate all status effects
                if (UnitCombatDBHelper.GetUnitIsPlayer(unitDB, entUnitHandle, out _))
                {
                    // For player units, the status effect stacks stored in every player record are
                    // applied to the unit, after the other effects above.
                    StatusEffectHelper.ApplyAllStatusEffectStacksForAllPlayerRecords(entUnitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                }
                
                // Starting currency is only given to friendly units that are not respawning, and
                // not on the stage whose guid equals the literal here. Each currency from the
                // difficulty tier is set to its amount, so a currency that appears twice ends at
                // the later amount.
                if (!isRespawning && team.HasFlag(Team.Friendly) && currentStageGuid != "r3xJS9yy") // Only give digits at the start of the run for a new player
                {
                    var runDifficultyLevelArrayIndex = worldGenDBRo.GetRunDifficultyLevel();
                    bool isRankedRun = worldGenDBRo.GetIsRankedRun();
                    var difficultyTierData = DifficultyHelper.GetDifficultyTierData(assetLibrary.GetOrLoadGlobalGameData(), runDifficultyLevelArrayIndex, out _);

                    foreach (var currencyAmount in difficultyTierData.StartingPlayerCurrencyAmounts)
                    {
                        invenDB.SetCurrencyAmount(entUnitHandle, currencyAmount.CurrencyType, currencyAmount.Amount);
                    }
                }

                // The prespawn and initial wave flags are stored last, after all the effects and
                // events above.
                unitDB.SetIsPreSpawned(entUnitHandle, prespawn);
                unitDB.SetIsInitialWave(entUnitHandle, isInitialWave);

                // The UnitWasSpawned proc runs after every effect above is added, so it reaches
                // the spawned-from-ability effect and any mutator, blight or restored effects.
                if (wasSpawnedFromAbility)
                {
                    CombatEngineHelper.ProcAllStatusEffects(entUnitHandle, entUnitHandle, ProcType.UnitWasSpawned, 0, null, true, worldEngine, worldState, assetLibrary, worldStateChanges);
                }
            }
        }
      

        /// <summary>
        /// Always writes the challenge rating into stat "kXTcKnyV", even when no balance entry
        /// exists for that level; only the multipliers and the heal depend on finding the entry.
        /// </summary>
        private static void ApplyChallengeRating(EntityHandle unitHandle, int challengeRating, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            EnemyBalanceData.EnemyBalanceDataEntry balanceDataEntry = assetLibrary.GetOrLoadGlobalGameData().EnemyBalanceData.BalanceDataForLevel(challengeRating);

            StatHelper.ModifyStatAbsolute(unitHandle, "kXTcKnyV", challengeRating, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);

            if (balanceDataEntry == null)
            {
                return;
            }

            Log.Info(LogGroups.GameData, $"Scaling newly spawned enemy unit off challenge rating: {challengeRating}");

            // Two multipliers from the balance entry act on stats "VOj3zfre" and "ogsnL3Pq", and
            // then the unit is healed to full so its current value matches the scaled maximum.
            ApplyStatMultiplier(unitHandle, "VOj3zfre", balanceDataEntry.GetEnemyMaxHealthScale(), worldEngine, worldState, assetLibrary, worldStateChanges);

            ApplyStatMultiplier(unitHandle, "ogsnL3Pq", balanceDataEntry.GetEnemyMaxHealthMultiplierScale(), worldEngine, worldState, assetLibrary, worldStateChanges);

            DamageHelper.HealUnitToFull(unitHandle, GameplayChangeContext.Respawn, worldEngine, worldState, assetLibrary, worldStateChanges);

            // The attack multiplier is applied after the heal, so the heal does not depend on it.
            ApplyStatMultiplier(unitHandle, "SF1ScOK9", balanceDataEntry.GetEnemyAttackMultiplier(), worldEngine, worldState, assetLibrary, worldStateChanges);
        }

        /// <summary>
        /// Scales an enemy by the run's maximum player count and difficulty level, with a different
        /// source of multipliers for each scaling model. GeneralEnemy and Support share the enemy
        /// multipliers; Boss uses the villain or boss multipliers depending on the unit's villain
        /// flag. Any other model logs an error and is left unscaled.
        /// </summary>
        private static void ApplyPlayerCountBalanceScaling(EntityHandle unitHandle, int maxPlayerCount, string currentStageGuid, CombatEncounterEnemyScalingModel scalingModel, WorldEngine worldEngine, 
            WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            var worldGenDBRo = worldState.GetWorldGenerationDBRo();
            var globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            var isVillain = worldState.GetUnitCombatDBRo().GetIsVillain(unitHandle);
            Log.Info(LogGroups.GameData, $"Scaling newly spawned enemy unit off player count: {maxPlayerCount} - using scaling model: {Enum.GetName(typeof(CombatEncounterEnemyScalingModel), scalingModel)}");

            switch (scalingModel)
            {
                case CombatEncounterEnemyScalingModel.GeneralEnemy:
                case CombatEncounterEnemyScalingModel.Support:
                    
                    ApplyStatMultiplier(unitHandle, "VOj3zfre", DifficultyHelper.GetEnemyMaxHealthScale(globalGameData, worldGenDBRo.GetRunDifficultyLevel(), maxPlayerCount), 
                        worldEngine, worldState, assetLibrary, worldStateChanges);
                    // The heal comes between the "VOj3zfre" and "SF1ScOK9" multipliers, matching
                    // ApplyChallengeRating.
                    DamageHelper.HealUnitToFull(unitHandle, GameplayChangeContext.Initialization, worldEngine, 
                        worldState, assetLibrary, worldStateChanges);

                    ApplyStatMultiplier(unitHandle, "SF1ScOK9", DifficultyHelper.GetEnemyAttackMultiplier(globalGameData, worldGenDBRo.GetRunDifficultyLevel(), maxPlayerCount),
                        worldEngine, worldState, assetLibrary, worldStateChanges);
                    break;
                case CombatEncounterEnemyScalingModel.Boss:
                    if (isVillain)
                    {
                        ApplyStatMultiplier(unitHandle, "VOj3zfre", DifficultyHelper.GetVillainMaxHealthScale(globalGameData, worldGenDBRo.GetRunDifficultyLevel(), maxPlayerCount), 
                            worldEngine, worldState, assetLibrary, worldStateChanges);
                        ApplyStatMultiplier(unitHandle, "SF1ScOK9", DifficultyHelper.GetVillainAttackMultiplier(globalGameData, worldGenDBRo.GetRunDifficultyLevel(), maxPlayerCount),
                            worldEngine, worldState, assetLibrary, worldStateChanges);
                    }
                    else
                    {
                        ApplyStatMultiplier(unitHandle, "VOj3zfre", DifficultyHelper.GetBossMaxHealthScale(globalGameData, worldGenDBRo.GetRunDifficultyLevel(), maxPlayerCount), 
                            worldEngine, worldState, assetLibrary, worldStateChanges);
                        ApplyStatMultiplier(unitHandle, "SF1ScOK9", DifficultyHelper.GetBossAttackMultiplier(globalGameData, worldGenDBRo.GetRunDifficultyLevel(), maxPlayerCount),
                            worldEngine, worldState, assetLibrary, worldStateChanges);
                    }

                    // Both boss branches heal to full after scaling and then set stat "IkvTI2Oq"
                    // to 1; non-boss models never set that stat.
                    DamageHelper.HealUnitToFull(unitHandle, GameplayChangeContext.Initialization, worldEngine, 
                        worldState, assetLibrary, worldStateChanges);
                    StatHelper.ModifyStatAbsolute(unitHandle, "IkvTI2Oq", 1, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                    break;
                default:
                    Log.Error(LogGroups.GameData, "Need to implement ApplyPlayerCountBalanceScaling handler for newly added scaling model: " + Enum.GetName(typeof(CombatEncounterEnemyScalingModel), scalingModel));
                    break;
            }
        }

        /// <summary>
        /// Multiplies a raw stat by a fixed-point multiplier using whole-number percent math and
        /// applies the change as a delta. The multiplier is rounded to a whole percent first. A
        /// fractional result is rounded up when the multiplier is above 1 and cut off otherwise.
        /// For example, 150 at 1.25 gives 18750, which leaves 187 and is bumped to 188, a delta of
        /// +38; 155 at 0.9 gives 13950, which becomes 139, a delta of -16.
        /// </summary>
        private static void ApplyStatMultiplier(EntityHandle unitId, string stat, Fix multiplier, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            int baseHealth = worldState.GetUnitCombatDBRo().GetRawStat(unitId, stat);

            // Any precision finer than 1% in the multiplier is lost here; 1.234 becomes 123.
            int multiplierPercent = (int)FixMath.Round(multiplier * 100,true);
            int product = (baseHealth * multiplierPercent);
            int modValue;
            // A remainder of 0 means the percent product divides exactly, so no rounding step is
            // needed.
            if (product % 100 == 0)
                modValue = 0;
            else
                modValue = 1;

            product /= 100;

            if( (modValue != 0) && multiplier > 1)
                product++;
            
            // The stat is changed by the difference, not set, so other changes that act on the
            // stat are kept.
            int delta = product - baseHealth;


            StatHelper.ModifyStatDelta(unitId, stat, delta, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
        }

        /// <summary>
        /// Adds the difficulty-driven status effects to an enemy. Units whose data sets
        /// IgnoresMutators, and challenge ratings with no balance entry, get nothing. A
        /// GeneralEnemy gets the group suffix at its index plus the tier's group buff; an affix
        /// boss gets one affix, one suffix and a rolled number of bonuses. Support units and
        /// non-affix bosses get none.
        /// </summary>
        private static void ApplyChallengeRatingSuffixStatusEffects(EntityHandle unitHandle, int challengeRating, int chunkLayerOfUnit, CombatEncounterEnemyScalingModel scalingModel, 
            int groupSuffixIndex, bool isAffixBoss, DifficultyTierData difficultyData, GlobalGameData globalGameData, RNG rng, WorldEngine worldEngine, WorldState worldState, 
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            EnemyBalanceData.EnemyBalanceDataEntry balanceDataEntry = globalGameData.EnemyBalanceData.BalanceDataForLevel(challengeRating);
            var scriptableObjectDBRo = worldState.GetScriptableObjectDBRo();
            if (CombatEngineHelper.TryGetUnitData(unitHandle, scriptableObjectDBRo, assetLibrary, out var actingUnitData) && actingUnitData.IgnoresMutators)
                return;

            if (balanceDataEntry == null)
                return;

            if (scalingModel == CombatEncounterEnemyScalingModel.GeneralEnemy)
            {
                var groupSuffixes = difficultyData.GetGroupSuffixes();
                // A negative index means no suffix is wanted and passes the assert; a non-negative
                // index outside the list fails the assert, and either way no suffix or group buff
                // is added.
                Log.Assert(LogGroups.Gameplay, groupSuffixIndex < 0 || groupSuffixes.HasIndex(groupSuffixIndex));
                if (groupSuffixes.HasIndex(groupSuffixIndex))
                {
                    var statusEffectEntry = groupSuffixes[groupSuffixIndex];
                    Log.Info(LogGroups.GameData, $"WorldCommandSpawnUnit {unitHandle}: groupSuffixIndex {groupSuffixIndex} ({statusEffectEntry.StatusEffectData.name})");
                    StatusEffectHelper.AddStatusEffect(unitHandle, unitHandle, statusEffectEntry.StackCount, -1, EntityHandle.InvalidEntity, statusEffectEntry.StatusEffectData, null, 
                        worldEngine, worldState, assetLibrary, worldStateChanges, true);

                    // The group buff is only added together with a valid group suffix, and only if
                    // the tier defines one with status effect data.
                    statusEffectEntry = difficultyData.GetGroupBuff();
                    if (statusEffectEntry != null && statusEffectEntry.StatusEffectData != null)
                    {
                        Log.Info(LogGroups.GameData, $"WorldCommandSpawnUnit {unitHandle}: adding group buff ({statusEffectEntry.StatusEffectData.name})");
                        StatusEffectHelper.AddStatusEffect(unitHandle, unitHandle, statusEffectEntry.StackCount, -1, EntityHandle.InvalidEntity, statusEffectEntry.StatusEffectData, null, 
                            worldEngine, worldState, assetLibrary, worldStateChanges, true);
                    }
                }
            }
            else if (scalingModel == CombatEncounterEnemyScalingModel.Boss)
            {
                if (isAffixBoss)
                {
                    // Each of these calls adds at most one buff, chosen by TryGetBossChallengeBuff
                    // with its own seeded RNG, so the choice does not draw from the shared rng.
                    AddBossChallengeBuffs(unitHandle, rng, worldEngine, worldState, assetLibrary, worldStateChanges, actingUnitData, difficultyData.GetBossAffixes());

                    AddBossChallengeBuffs(unitHandle, rng, worldEngine, worldState, assetLibrary, worldStateChanges, actingUnitData, difficultyData.GetBossSuffixes());

                    var possibleBossBonuses = difficultyData.GetBossBonuses();
                    // The number of bonuses is rolled from the balance entry's boss bonus rate
                    // with the shared rng, before checking whether any bonuses exist.
                    int numBossBonuses = StatusEffectHelper.RollNumSuffixesToApply(balanceDataEntry.GetBossBonusRate(), rng);
                    Log.Info(LogGroups.GameData, $"WorldCommandSpawnUnit affix boss {unitHandle} rolled num bonuses: {numBossBonuses} using boss bonus rate {balanceDataEntry.GetBossBonusRate()}");

                    if (possibleBossBonuses.Count > 0)
                    {
                        // rolledBuffIndices is passed to every RollRandomSuffix call in this loop,
                        // so each roll sees the indices already chosen.
                        using (GenericPools.GetList<int>(out var rolledBuffIndices))
                        {
                            for (int i = 0; i < numBossBonuses; i++)
                            {
                                int randomBossBonusIndex = StatusEffectHelper.RollRandomSuffix(possibleBossBonuses.Count, rolledBuffIndices, rng);
                                var bonusEffect = possibleBossBonuses[randomBossBonusIndex];
                                Log.Info(LogGroups.GameData, $"WorldCommandSpawnUnit affix boss {unitHandle} rolled bonus: {randomBossBonusIndex} ({bonusEffect.StatusEffectData.name})");
                                StatusEffectHelper.AddStatusEffect(unitHandle, unitHandle, bonusEffect.StackCount, -1, EntityHandle.InvalidEntity, bonusEffect.StatusEffectData, null,
                                    worldEngine, worldState, assetLibrary, worldStateChanges);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends to validChallengeBuffs and does not clear it first, so callers pass an empty
        /// list. Units with DisallowAllChallengeBuffs add nothing. The allow list filters only when
        /// the unit has entries in it, and the deny list always filters. For example, buffs A, B, C
        /// with allow list {A, C} and deny list {C} leave only A.
        /// </summary>
        public static void GetApplicableChallengeBuffs(UnitData unitData, IReadOnlyList<StatusEffectEntryData> challengeBuffs, ref List<StatusEffectEntryData> validChallengeBuffs)
        {
            if(unitData.DisallowAllChallengeBuffs)
                return;

            foreach (StatusEffectEntryData statusEffectData in challengeBuffs)
            {
                validChallengeBuffs.Add(statusEffectData);
            }

            if (validChallengeBuffs.Count > 0)
            {
                if (unitData.HasAnyChallengeBuffAllowListEntries)
                {
                    // Both filters walk backwards so that RemoveAt does not shift entries that are
                    // still to be checked.
                    for (int i = validChallengeBuffs.Count - 1; i >= 0; i--)
                    {
                        if (!unitData.ChallengeBuffAllowList.Contains(validChallengeBuffs[i].StatusEffectDataId))
                            validChallengeBuffs.RemoveAt(i);
                    }
                }

                for (int i = validChallengeBuffs.Count - 1; i >= 0; i--)
                {
                    if (unitData.ChallengeBuffDenyList.Contains(validChallengeBuffs[i].StatusEffectDataId))
                        validChallengeBuffs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds the one buff that TryGetBossChallengeBuff selects from challengeBuffs, if any is
        /// left after filtering; the rng argument is not used for that choice.
        /// </summary>
        private static void AddBossChallengeBuffs(EntityHandle unitHandle, RNG rng, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, 
            WorldStateChanges worldStateChanges, UnitData unitData, IReadOnlyList<StatusEffectEntryData> challengeBuffs)
        {
            bool bossChallengeRollResult = TryGetBossChallengeBuff(unitData, challengeBuffs, worldState, out StatusEffectEntryData statusEffectData);

            if (bossChallengeRollResult)
            {
                Log.Info(LogGroups.GameData, $"WorldCommandSpawnUnit Villain {unitData.DebugName} rolled Challenge Buff: {statusEffectData.StatusEffectData.name}");
                StatusEffectHelper.AddStatusEffect(unitHandle, unitHandle, statusEffectData.StackCount, -1, EntityHandle.InvalidEntity, statusEffectData.StatusEffectData, null, worldEngine,
                    worldState, assetLibrary, worldStateChanges);
            }
        }

        /// <summary>
        /// Picks one applicable buff with an RNG seeded from the run's seed times 17321 times a
        /// hash of the unit's DebugName. The same run seed and unit name therefore give the same
        /// buff each time this is called, independent of the world RNG. It returns false, with
        /// challengeBuff left at default, when filtering leaves no buff.
        /// </summary>
        public static bool TryGetBossChallengeBuff(UnitData unitData, IReadOnlyList<StatusEffectEntryData> challengeBuffs, WorldState.IReadonly worldStateRo, out StatusEffectEntryData challengeBuff)
        {
            challengeBuff = default;
            var worldGenDBRo = worldStateRo.GetWorldGenerationDBRo();
            // The temporary list comes from a pool and is only valid inside the using block; the
            // chosen entry is copied into challengeBuff before it ends.
            using (GenericPools.GetList<StatusEffectEntryData>(out var tempListChallengeBuffs))
            {
                GetApplicableChallengeBuffs(unitData, challengeBuffs, ref tempListChallengeBuffs);
                if (tempListChallengeBuffs.Count > 0)
                {
                    RNG rng = new RNG((worldGenDBRo.GetRNGSeed()) * 17321 * ConsistentHash.GetHash(unitData.DebugName));
                    int randomIndex = rng.Next(tempListChallengeBuffs.Count);
                    challengeBuff = tempListChallengeBuffs[randomIndex];
                    return true;
                }

                return false;
            }        
        }       

        /// <summary>
        /// Searches for a spot in the combat zone around spawnPositionInitialTry in widening stages
        /// and returns the first one found. The stages are: the initial position itself;
        /// numInitialTries random points near it; 10 random points within the max spawn distance of
        /// the zone center; and 10 random points anywhere within the zone's fence radius. If all of
        /// them fail, or the unit data is missing, it returns the initial position unchanged.
        /// </summary>
        public static FixVec2 FindValidSpawnPosition(FixVec2 spawnPositionInitialTry, string unitDataId, Fix randomUnitRadiusBuffer, RNG rng, WorldStateNavigation.IReadonly navigationRo, WorldState.IReadonly worldStateRo, 
            AssetLibrary assetLibrary, int numInitialTries = 10, EntityHandle? spawningEntityHandle = default)
        {
            WorldBoardDB.IReadonly worldBoardDBRo = worldStateRo.GetWorldBoardDBRo();
            CombatZoneDB.IReadonly combatZoneDBRo = worldStateRo.GetCombatZoneDBRo();
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            // The combat zone is the one whose trigger radius contains the initial position, and
            // its center and fence radius bound the later random stages.
            EntityHandle combatZoneEntityHandle = WorldEngineHelper.GetCombatZoneContainingPoint(spawnPositionInitialTry, combatZoneDBRo, worldBoardDBRo, CombatZone.CombatZoneRadius.TriggerRadius);
            FixVec2 combatZoneCenter = worldBoardDBRo.GetEntityPosition(combatZoneEntityHandle);
            Fix combatZoneRadius = combatZoneDBRo.GetFenceRadius(combatZoneEntityHandle);

            if(!assetLibrary.TryGetData(unitDataId, out UnitData spawnUnitData))
				return spawnPositionInitialTry;

			// The clearance radius is the length of the unit's collision extents plus the global
			// spawn buffer radius.
			Fix spawnUnitRadius = spawnUnitData.GetCollisionData().Extents.ToFixVec3().GetMagnitude() + globalGameData.SpawnUnitBufferRadius;

            // See if there's a valid spot at the initial try before we go random
            if (WorldEngineHelper.TryToFindAUnitSpawnPosition(out var spawnPosition, spawnUnitRadius, combatZoneEntityHandle, 1, navigationRo, worldStateRo, assetLibrary, tryIndex => spawnPositionInitialTry,
                    requireInCombatZone: true, requireNavmeshPosition: true, spawningEntityHandle: spawningEntityHandle))
                return spawnPosition;

            // Now try our random positions around the initial spawnPosition
            Fix nearbyDist = spawnUnitRadius * randomUnitRadiusBuffer;
            // Each try draws a direction and a scaled distance from rng, so this stage consumes
            // rng values for every try it makes.
            if (WorldEngineHelper.TryToFindAUnitSpawnPosition(out spawnPosition, spawnUnitRadius, combatZoneEntityHandle, numInitialTries, navigationRo, worldStateRo, assetLibrary, tryIndex =>
            {
                FixVec2 dirToCheck = rng.NextFixVec2();
                Fix distToCheck = rng.NextFix() * nearbyDist;
                FixVec2 spotToCheck = spawnPositionInitialTry + (dirToCheck * distToCheck);
                return spotToCheck;
            }, requireInCombatZone: true, requireNavmeshPosition: true, forbidFindingPositionsOutsideMaxSpawnRadius: true, spawningEntityHandle))
            {
                Log.Info(LogGroups.Gameplay, $"FindValidSpawnPosition: {spawnPositionInitialTry} {unitDataId} found a spawn position nearby ({spawnPosition})");
                return spawnPosition;
            }

            Fix maxDistanceFromCenter = globalGameData.EnemyBalanceData.SpawnDistanceMaxAllowedFromCenter;
            // This stage keeps forbidFindingPositionsOutsideMaxSpawnRadius set, so its tries are
            // meant to stay inside the max spawn distance from the zone center.
            if (WorldEngineHelper.TryToFindAUnitSpawnPosition(out spawnPosition, spawnUnitRadius, combatZoneEntityHandle, numLineCastChecks: 10, navigationRo, worldStateRo, assetLibrary, tryIndex =>
            {
                FixVec2 dirToCheck = rng.NextFixVec2();
                Fix distToCheck = rng.NextFix() * maxDistanceFromCenter;
                FixVec2 spotToCheck = combatZoneCenter + (dirToCheck * distToCheck);
                return spotToCheck;
            }, requireInCombatZone: true, requireNavmeshPosition: true, forbidFindingPositionsOutsideMaxSpawnRadius: true, spawningEntityHandle))
            {
                Log.Info(LogGroups.Gameplay, $"FindValidSpawnPosition: {spawnPositionInitialTry} {unitDataId} found a spawn position in the combat zone within the max spawn distance radius ({spawnPosition})");
                return spawnPosition;
            }

            // Now allow spawns anywhere in the combat zone, outside the max spawn distance radius
            if (WorldEngineHelper.TryToFindAUnitSpawnPosition(out spawnPosition, spawnUnitRadius, combatZoneEntityHandle, numLineCastChecks: 10, navigationRo, worldStateRo, assetLibrary, tryIndex =>
            {
                FixVec2 dirToCheck = rng.NextFixVec2();
                Fix distToCheck = rng.NextFix() * combatZoneRadius;
                FixVec2 spotToCheck = combatZoneCenter + (dirToCheck * distToCheck);
                return spotToCheck;
            }, requireInCombatZone: true, requireNavmeshPosition: true, forbidFindingPositionsOutsideMaxSpawnRadius: false, spawningEntityHandle))
            {
                Log.Info(LogGroups.Gameplay, $"FindValidSpawnPosition: {spawnPositionInitialTry} {unitDataId} found a spawn position in the combat zone ({spawnPosition})");
                return spawnPosition;
            }

            // Give up and just return the initial position
            Log.Warning(LogGroups.Gameplay, $"FindValidSpawnPosition: {spawnPositionInitialTry} {unitDataId} failed to find a valid spawn position.  Using spawnPositionInitialTry ({spawnPositionInitialTry})");
            return spawnPositionInitialTry;
        }

        /// <summary>
        /// Does nothing if the entity is already gone. The combat zone handle is only read when the
        /// turn-end check is wanted, and it is read before RemoveEntity runs. The removed and
        /// save-disable events are added even when the turn-end check runs.
        /// </summary>
        public static void RemoveUnit(EntityHandle unitHandle, bool evaluateCombatZoneTurnEnd, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, "Expected unitHandle to be valid");
            if (!worldState.GetEntityDB().GetHasEntity(unitHandle))
                return;

            EntityHandle combatZoneHandle = evaluateCombatZoneTurnEnd ? worldState.GetUnitCombatDBRo().GetCombatZoneEntityHandle(unitHandle) : EntityHandle.InvalidEntity;

            EntityDBHelpers.RemoveEntity(worldState, unitHandle);

            if (evaluateCombatZoneTurnEnd)
            {
                WorldEngineHelper.EvalCombatZoneAfterPlayerRemoved(combatZoneHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
            }

            worldStateChanges.Add(new WorldStateChangeUnitRemoved(unitHandle));
            worldStateChanges.Add(new WorldStateChangePlayerSaveDisable(unitHandle));
        }

        /// <summary>
        /// Sets stat "nJj1wHLS" to 0 and makes the unit its own most recent attacker. Only when
        /// skipDeathEffects is true does it also clean up the dying unit at once and mark its death
        /// effects as triggered; otherwise it only makes these two writes.
        /// </summary>
        public static void DestroyUnit(EntityHandle entityHandle, bool skipDeathEffects, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            var unitCombatDB = worldState.GetUnitCombatDB();
            var combatZoneDBRo = worldState.GetCombatZoneDBRo();
            
            unitCombatDB.SetStat(entityHandle, "nJj1wHLS", 0);
            unitCombatDB.SetMostRecentAttackerHandle(entityHandle, entityHandle);

            if (skipDeathEffects)
            {
                EntityHandle combatZoneEntityHandle = unitCombatDB.GetCombatZoneEntityHandle(entityHandle);
                // The survivors passed to cleanup are all friendly and enemy units in the unit's
                // combat zone, taken before the cleanup runs.
                IEnumerable<EntityHandle> allCombatZoneSurvivors = unitCombatDB.GetUnitsInCombatZone(combatZoneEntityHandle, Team.Friendly | Team.Enemy, false);
                bool isInActiveCombat = CombatZoneDBHelper.IsInActiveCombat(entityHandle, unitCombatDB, combatZoneDBRo);
                WorldEngineHelper.CleanupDyingUnit(entityHandle, allCombatZoneSurvivors, isInActiveCombat, skipDeathEffects, worldEngine, worldState, assetLibrary, worldStateChanges);
            
                unitCombatDB.SetHasTriggeredDeathEffects(entityHandle, true);
            }
        }

        /// <summary>
        /// Stores the current functional value of "nJj1wHLS" in "m9SkooKD" and flags the unit as
        /// despawned before DestroyUnit sets "nJj1wHLS" to 0, so the value before despawn is kept.
        /// </summary>
        public static void DespawnUnit(EntityHandle entityHandle, bool skipDeathEffects, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            var unitCombatDB = worldState.GetUnitCombatDB();
            int existingHealth = unitCombatDB.GetFunctionalStat(entityHandle, "nJj1wHLS");
            unitCombatDB.SetStat(entityHandle, "m9SkooKD", existingHealth);
            unitCombatDB.SetIsDespawned(entityHandle, true);
            DestroyUnit(entityHandle, skipDeathEffects, worldEngine, worldState, assetLibrary, worldStateChanges);
        }
    }
}
