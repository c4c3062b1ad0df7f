/*
 * Defines one unit type as a data asset: localized name, addressable asset, collision and
 * selection shapes, radii, combat flags, stats, default status effects, challenge buff allow and
 * deny lists, player records on death, AI behaviors and spawn offsets. Most members return
 * serialized values and turn FixWrapper fields into Fix. AI queries take an entity handle and
 * read-only world state because the unit combat DB holds each entity's current behavior index.
 * GetAIBehaviorData turns that index into the base or an alternate AIBehaviorData. The phase
 * methods then compare the entity's stat with each phase's HP threshold and status effect
 * condition to choose phases and AI states.
 */
using FixedPointy;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using LansaLix.Ares.WorldGen;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    [LocTable("SoUnitDataStringTable")]
    public sealed class UnitData : BaseData, INameable, ICollidable, IAssetAddress
    {
	    [SerializeField] [Localize] private string unitName = string.Empty;
	    [SerializeField] private AssetReference assetAddress;
	    [SerializeField] private CollisionData collisionData = new CollisionData( CollisionType.Circle, CollisionShape.Cuboid, 0.5f, 1.0f);
	    [Tooltip("Allows overriding the collision shape used for raycast selection of this unit")]
	    [SerializeField] private bool useSelectionShapeOverride;
	    [Tooltip("Collision data used for raycast selection of this unit")]
	    [SerializeField] private SelectionShapeOverride selectionShapeOverride;

	    /// <summary>
	    /// Both fields carry the same former name, so an asset saved with the single combined
	    /// radius loads that value into both the targeting radius and the movement radius.
	    /// </summary>
	    [FormerlySerializedAs("targetingAndMovementRadius")] [SerializeField] private FixWrapper targetingRadius = new FixWrapper(0.5f);
	    [FormerlySerializedAs("targetingAndMovementRadius")] [SerializeField] private FixWrapper movementRadius = new FixWrapper(0.5f);
	    [SerializeField] private GenericEntitySize genericSize = GenericEntitySize.Medium;
	    [SerializeField] private int xpGrantedOnDeath = 10;
	    [Tooltip("Turn action Initiative. 0-100, Lower values go first")]
	    [SerializeField] private int initiative = 10;
	    [SerializeField] private int healthOrbSpawnTriggerPoints;
	    [SerializeField] private bool invulnerable;
	    [SerializeField] private bool isAffixBoss = false;
	    [SerializeField] private bool skipsPauseOnAction = false;
	    [SerializeField] private FixWrapper unitPauseOnActionDuration = new FixWrapper(0);
	    [SerializeField] private bool isImmobile = false;
	    [SerializeField] private FixWrapper unitMovePathVelocity = new FixWrapper(0);
	    [SerializeField] private GenericSerializedListData<StatusEffectEntryData> defaultStatusEffects = new GenericSerializedListData<StatusEffectEntryData>();
	    [SerializeField] private StatEntryListData statEntries = new StatEntryListData();

	    [SerializeField] private bool isBoss = false;
	    [SerializeField] private bool isVillain = false;
	    [SerializeField] private bool isNotObjective = false;
	    [SerializeField] private bool isCombatZoneBlight = false;
	    [SerializeField] private bool isGroundGunk = false;
		[Tooltip("If true, and unit is ground gunk, ai intents will be set immediately upon spawn if there is a mid-turn spawn block")]
	    [SerializeField] private bool allowEnemyTurnImmediateIntentForGroundGunk = false;
	    [SerializeField] private bool ignoresMutators = false;
	    [SerializeField] private bool overrideGlobalPauseOnAction = false;
	    [SerializeField] private bool overrideGlobalMovePathVelocity = false;

	    [Tooltip("If true, this unit will not be affected by any challenge buffs")]
	    [SerializeField] private bool disallowAllChallengeBuffs = false;
	    /// <summary>
	    /// Each challenge buff list draws GUIDs from two places: loose GUID strings here and shared
	    /// StatusEffectListData assets below. The Has...Entries checks and the enumerating getters
	    /// merge both sources.
	    /// </summary>
	    [ScriptableObjectToGuidList("Challenge Buff Allow List", typeof(StatusEffectData))]
	    [SerializeField] private List<string> challengeBuffAllowList = new List<string>();
	    [SerializeField] private List<StatusEffectListData> challengeBuffAllowLists = new List<StatusEffectListData>();
	    [ScriptableObjectToGuidList("Challenge Buff Deny List", typeof(StatusEffectData))]
	    [SerializeField] private List<string> challengeBuffDenyList = new List<string>();
	    [SerializeField] private List<StatusEffectListData> challengeBuffDenyLists = new List<StatusEffectListData>();

	    // if a player enemy with this UnitData dies in battle, this PlayerData variable will be updated in the database
	    [SerializeField] private GenericSerializedListData<PlayerRecordVariableData> playerRecordsOnDeath = new GenericSerializedListData<PlayerRecordVariableData>();

	    /// <summary>
	    /// Behavior index 0 selects this base data; an index n above 0 selects
	    /// alternateAIBehaviorData[n - 1].
	    /// </summary>
	    [SerializeField][AssertNotNull] private AIBehaviorData aiBehaviorData;
	    [SerializeField] private List<AIBehaviorData> alternateAIBehaviorData = new List<AIBehaviorData>();
	    [SerializeField] private AIBehaviorType aiBehaviorType = AIBehaviorType.Default;

	    [Tooltip("If spawned by stage generation, will apply this offset angle combined with spawnOffsetDistance, to the spawn position")]
	    [SerializeField] private FixWrapper spawnOffsetArc;
	    [Tooltip("If spawned by stage generation, will apply this offset distance from center of combat zone, combined with spawnOffsetArc, to the spawn position")]
	    [SerializeField] private FixWrapper spawnOffsetDistance;

		public string NameKey => unitName;
        /// <summary>
        /// Combines the type name, the asset's object name, the localization key and the Guid for
        /// logs.
        /// </summary>
        public string DebugName => $"{nameof(UnitData)}-{name} ({NameKey} {Guid})";

        /// <summary>
        /// Yields an empty string when no asset reference is assigned, so callers get a non-null
        /// value.
        /// </summary>
        public string AssetAddress => assetAddress?.AssetGUID ?? string.Empty;
        public CollisionData GetCollisionData() => collisionData;
        public bool GetUseOverrideSelectionShape() => useSelectionShapeOverride;
        public SelectionShapeOverride GetSelectionShapeOverride() => selectionShapeOverride;
        public GenericEntitySize GetGenericSize() => genericSize;
        public Fix GetTargetingRadius() => targetingRadius.ToFix();
        public Fix GetMovementRadius() => movementRadius.ToFix();
        public int GetXPGrantedOnDeath() => xpGrantedOnDeath;
        public int GetInitiative() => initiative;
        public int GetHealthOrbSpawnTriggerPoints() => healthOrbSpawnTriggerPoints;
        public bool GetInvulnerable() => invulnerable;
        public bool IsAffixBoss() => isAffixBoss;
        public bool GetSkipsPauseOnAction() => skipsPauseOnAction;
        public bool GetIsImmobile() => isImmobile;
        public bool IsBoss => isBoss;
        public bool IsVillain => isVillain;
        public bool IsNotObjective => isNotObjective;
        public bool IsCombatZoneBlight => isCombatZoneBlight;
        public bool IsGroundGunk => isGroundGunk;
        /// <summary>
        /// Takes effect only for ground gunk: the stored flag is ignored unless isGroundGunk is
        /// also set.
        /// </summary>
        public bool AllowEnemyTurnImmediateIntentForGroundGunk => isGroundGunk && allowEnemyTurnImmediateIntentForGroundGunk;
        public bool IgnoresMutators => ignoresMutators;
        public bool GetOverrideGlobalPauseOnAction() => overrideGlobalPauseOnAction;
        public Fix GetUnitPauseOnActionDuration() => unitPauseOnActionDuration.ToFix();
        public bool GetOverrideGlobalMovePathVelocity() { return overrideGlobalMovePathVelocity; }
        public Fix GetUnitMovePathVelocity() => unitMovePathVelocity.ToFix();
        public IEnumerable<StatusEffectEntryData> GetDefaultStatusEffects()
        {
            return defaultStatusEffects.Entries;
        }

	    /// <summary>
	    /// Picks movement weights from the entity's current behavior. That behavior's own
	    /// AIMovementBehavior is used when it sets OverrideDefaultMovementWeights; otherwise the
	    /// global default from globalGameData is used.
	    /// </summary>
	    public AIMovementBehavior GetAIMovementBehavior(
			EntityHandle entityHandle,
		    WorldState.IReadonly worldStateRo,
		    GlobalGameData globalGameData
	    )
	    {
			AIBehaviorData currentAIBehaviorData = GetAIBehaviorData(entityHandle, worldStateRo);
			return currentAIBehaviorData.OverrideDefaultMovementWeights
			    ? currentAIBehaviorData.AIMovementBehavior
			    : globalGameData.DefaultAiMovementBehavior;
	    }

        public StatEntryListData StatEntries => statEntries;
        public bool DisallowAllChallengeBuffs => disallowAllChallengeBuffs;
        /// <summary>
        /// True if the loose list has any GUID or any referenced list asset has at least one item;
        /// an empty list asset on its own does not count.
        /// </summary>
        public bool HasAnyChallengeBuffAllowListEntries => challengeBuffAllowList.Count > 0 || challengeBuffAllowLists.FindIndex(sublist => sublist.Items.Count > 0) != -1;
        /// <summary>
        /// Yields loose GUIDs first, then each list asset's items in list order. Duplicates are
        /// passed through, and the sequence is rebuilt lazily on each enumeration.
        /// </summary>
        public IEnumerable<string> ChallengeBuffAllowList
        {
            get
            {
                var e = challengeBuffAllowList.GetEnumerator();
                while (e.MoveNext())
                {
                    yield return e.Current;
                }

                var e2 = challengeBuffAllowLists.GetEnumerator();
                while (e2.MoveNext())
                {
                    foreach (string guid in e2.Current.Items)
                    {
                        yield return guid;
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the allow list: the same emptiness rule and the same enumeration order, applied
        /// to the loose and the asset-based deny GUIDs.
        /// </summary>
        public bool HasAnyChallengeBuffDenyListEntries => challengeBuffDenyList.Count > 0 || challengeBuffDenyLists.FindIndex(sublist => sublist.Items.Count > 0) != -1;
        public IEnumerable<string> ChallengeBuffDenyList {
            get {
                var e = challengeBuffDenyList.GetEnumerator();
                while (e.MoveNext()) {
                    yield return e.Current;
                }

                var e2 = challengeBuffDenyLists.GetEnumerator();
                while (e2.MoveNext()) {
                    foreach (string guid in e2.Current.Items) {
                        yield return guid;
                    }
                }
            }
        }

        /// <summary>
        /// Reads from whichever behavior data the entity currently uses, which is not necessarily
        /// the base one.
        /// </summary>
        public IReadOnlyList<AIEvaluationBlock> GetMidTurnSpawnEvaluationBlocks(EntityHandle entityHandle, WorldState.IReadonly worldStateRo)
	    {
		    return GetAIBehaviorData(entityHandle, worldStateRo).AIMidTurnOnSpawnEvaluationBlocksRo;
	    }
		public int AlternateAIBehaviorDataCount => alternateAIBehaviorData.Count;
	    /// <summary>
	    /// Maps a behavior index to its data without reading world state. Index 0 returns the base
	    /// data. With three alternates, index 2 returns alternateAIBehaviorData[1], and index 4
	    /// returns false with a null result.
	    /// </summary>
	    public bool TryGetBehaviorDataByIndex(int aiBehaviorStateIndex, out AIBehaviorData currentBehaviorData)
	    {
		    currentBehaviorData = null;
		    if (aiBehaviorStateIndex == 0)
		    {
			    currentBehaviorData = aiBehaviorData;
			    return true;
		    }

		    aiBehaviorStateIndex -= 1; // skip the default alt behavior index, which is the base data
		    if (alternateAIBehaviorData.Count > aiBehaviorStateIndex)
		    {
			    currentBehaviorData = alternateAIBehaviorData[aiBehaviorStateIndex];
			    return true;
		    }
		    return false;
	    }

	    /// <summary>
	    /// Count of mid-turn spawn evaluation blocks in the entity's current behavior.
	    /// </summary>
	    public int SpawnEvaluationBlockIndexCount(EntityHandle entityHandle, WorldState.IReadonly worldStateRo) => GetAIBehaviorData(entityHandle, worldStateRo).AIMidTurnOnSpawnEvaluationBlocksRo.Count;

	    public IReadOnlyList<AIPhase> AIPhasesRo(EntityHandle entityHandle, WorldState.IReadonly worldStateRo) => GetAIBehaviorData(entityHandle, worldStateRo).AIPhasesRo;
	    public IReadOnlyList<AIState> DefaultAIStatesRo(EntityHandle entityHandle, WorldState.IReadonly worldStateRo) => GetAIBehaviorData(entityHandle, worldStateRo).DefaultAIStatesRo;

	    public IEnumerable<PlayerRecordVariableData> GetPlayerRecordsOnDeath() => playerRecordsOnDeath.Entries;

        public string GetAIDefaultState(EntityHandle entityHandle, WorldState.IReadonly worldStateRo)
        {
	        AIBehaviorData currentAIBehaviorData = GetAIBehaviorData(entityHandle, worldStateRo);
	        return currentAIBehaviorData.AIDefaultState;
        }
        public AIBehaviorType AIBehaviorType => aiBehaviorType;

        public bool CanFlee(EntityHandle entityHandle, WorldState.IReadonly worldStateRo)
        {
	        AIBehaviorData currentAIBehaviorData = GetAIBehaviorData(entityHandle, worldStateRo);
	        return currentAIBehaviorData.CanFlee;
        }

        public Fix SpawnOffsetArc => spawnOffsetArc.ToFix();
	    public Fix SpawnOffsetDistance => spawnOffsetDistance.ToFix();

	    #region Editor and Test Only

	    /// <summary>
	    /// These read the base aiBehaviorData directly and ignore any alternate behavior an entity
	    /// may have switched to.
	    /// </summary>
	    public IReadOnlyList<AIPhase> EditorAndTestDefaultAIPhases => aiBehaviorData.AIPhasesRo;
	    public IReadOnlyList<AIState> EditorAndTestDefaultAIStates => aiBehaviorData.DefaultAIStatesRo;
	    public IReadOnlyList<AIEvaluationBlock> EditorAndTestMidTurnDefaultEvaluationBlocks => aiBehaviorData.AIMidTurnOnSpawnEvaluationBlocksRo;

	    #endregion

	    /// <summary>
	    /// Finds the phase after the current one: the highest HP threshold strictly below the
	    /// current phase's threshold whose status condition holds. With literal thresholds 75, 50
	    /// and 25 and a current phase of 75, the result is 50. With no current phase, any threshold
	    /// below int.MaxValue is a candidate and the highest qualifying one wins.
	    /// </summary>
	    public bool TryGetNextPhase(EntityHandle entityHandle, WorldState.IReadonly worldStateRo, out AIPhase aiPhase)
	    {
		    aiPhase = null;
		    int targetPhaseHpThreshold = int.MaxValue;
		    // Best starts at 0, so a phase whose threshold is 0 or lower is never picked, and a
		    // result still at 0 means no next phase was found.
		    int bestPhaseHpThreshold = 0;

		    var statusEffectsRo = worldStateRo.GetStatusEffectDBRo();
		    UnitCombatDB.IReadonly combatDbRo = worldStateRo.GetUnitCombatDBRo();
		    int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(entityHandle, combatDbRo);
		    if (TryGetCurrentPhase(entityHandle, worldStateRo, out AIPhase currentPhase))
		    {
			    // Each phase's threshold is either literal HP or a percent of max health converted
			    // by DamageHelper, as chosen by that phase's UseLiteralHpThreshold.
			    targetPhaseHpThreshold = (currentPhase.UseLiteralHpThreshold)
				    ? (int)currentPhase.HpThreshold
				    : DamageHelper.GetHpFromPercent(currentPhase.HpThreshold, maxHealth);
		    }

		    foreach (AIPhase otherPhase in AIPhasesRo(entityHandle, worldStateRo))
		    {
			    int thisPhaseHpThreshold = (otherPhase.UseLiteralHpThreshold)
				    ? (int)otherPhase.HpThreshold
				    : DamageHelper.GetHpFromPercent(otherPhase.HpThreshold, maxHealth);
			    // Skips phases at or above the current threshold, and those not higher than the
			    // best found so far.
			    if (thisPhaseHpThreshold >= targetPhaseHpThreshold || thisPhaseHpThreshold <= bestPhaseHpThreshold)
			    {
				    continue;
			    }

			    // A phase with no status effect condition passes this check; a phase with a
			    // condition needs the entity to hold at least one stack of that effect.
			    if (!otherPhase.StatusEffectCondition || statusEffectsRo.GetNumStacks(entityHandle, otherPhase.StatusEffectCondition.Guid) > 0)
			    {
				    aiPhase = otherPhase;
				    bestPhaseHpThreshold = thisPhaseHpThreshold;
			    }
		    }

		    return bestPhaseHpThreshold != 0;
	    }

	    /// <summary>
	    /// Finds the phase the entity is in now: among phases whose threshold is at or above the
	    /// entity's stat, the one with the lowest threshold whose status condition holds. With
	    /// literal thresholds 75 and 50, a stat of 60 gives the 75 phase and a stat of 40 gives the
	    /// 50 phase.
	    /// </summary>
	    public bool TryGetCurrentPhase(EntityHandle entityHandle, WorldState.IReadonly worldStateRo, out AIPhase aiPhase)
	    {
		    aiPhase = null;
            UnitCombatDB.IReadonly combatDbRo = worldStateRo.GetUnitCombatDBRo();
		    var statusEffectsRo = worldStateRo.GetStatusEffectDBRo();

		    // Stat read by a fixed key from the combat DB; each phase threshold is compared
		    // against this value.
		    int unitHealth = combatDbRo.GetFunctionalStat(entityHandle, "nJj1wHLS");
            int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(entityHandle, combatDbRo);
            int bestPhaseHpThreshold = int.MaxValue;
            foreach (AIPhase otherPhase in AIPhasesRo(entityHandle, worldStateRo))
            {
                int thisPhaseHpThreshold = (otherPhase.UseLiteralHpThreshold) ? (int)otherPhase.HpThreshold : DamageHelper.GetHpFromPercent(otherPhase.HpThreshold, maxHealth);
                // Skips phases not yet reached, and any threshold not lower than the best so far,
                // so on a tie the earlier phase in the list is kept.
                if (unitHealth > thisPhaseHpThreshold || thisPhaseHpThreshold >= bestPhaseHpThreshold)
                {
                    continue;
                }

                if (!otherPhase.StatusEffectCondition || statusEffectsRo.GetNumStacks(entityHandle, otherPhase.StatusEffectCondition.Guid) > 0)
                {
	                aiPhase = otherPhase;
	                bestPhaseHpThreshold = thisPhaseHpThreshold;
                }
            }

            // Best still at int.MaxValue means no phase qualified, and aiPhase stays null.
            return bestPhaseHpThreshold != int.MaxValue;
	    }

	    /// <summary>
	    /// Returns the AI states of the current phase, or the default states when no phase
	    /// qualifies. The phase is chosen as in TryGetCurrentPhase, but conditions are checked
	    /// against the passed statusEffectDbRo. It also returns an offset built from evaluation
	    /// block counts, which stays 0 when the default states are returned.
	    /// </summary>
	    public IReadOnlyList<AIState> GetCurrentAIStatesRo(EntityHandle entityHandle, WorldState.IReadonly worldStateRo, StatusEffectDB.IReadonly statusEffectDbRo, out int phaseEvaluationBlockOffset)
	    {
		    AIPhase bestAIPhase = default;
		    phaseEvaluationBlockOffset = 0;
		    UnitCombatDB.IReadonly combatDbRo = worldStateRo.GetUnitCombatDBRo();
		    int unitHealth = combatDbRo.GetFunctionalStat(entityHandle, "nJj1wHLS");

		    int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(entityHandle, combatDbRo);
		    int bestPhaseHpThreshold = int.MaxValue;
		    foreach (AIPhase otherPhase in AIPhasesRo(entityHandle, worldStateRo))
		    {
			    int thisPhaseHpThreshold = (otherPhase.UseLiteralHpThreshold)
				    ? (int)otherPhase.HpThreshold
				    : DamageHelper.GetHpFromPercent(otherPhase.HpThreshold, maxHealth);

			    if (unitHealth > thisPhaseHpThreshold)
			    {
				    continue;
			    }

			    if (!otherPhase.StatusEffectCondition || statusEffectDbRo.GetNumStacks(entityHandle, otherPhase.StatusEffectCondition.Guid) > 0)
			    {
				    // Blocks of every reached phase whose condition holds are summed here,
				    // including the phase that ends up best.
				    foreach (var aiState in otherPhase.AiStatesRo)
				    {
					    phaseEvaluationBlockOffset += aiState.EvaluationBlocks.Count;
				    }
				    if (thisPhaseHpThreshold < bestPhaseHpThreshold)
				    {
					    bestPhaseHpThreshold = thisPhaseHpThreshold;
					    bestAIPhase = otherPhase;
				    }
			    }
		    }

		    // Adds the default states' blocks and removes the best phase's own blocks. Example:
		    // defaults with 4 blocks, qualifying phases A with 3 and B with 2, and B best: 3 + 2 +
		    // 4 - 2 = 7.
		    if (bestAIPhase != null)
		    {
			    foreach (var aiState in DefaultAIStatesRo(entityHandle, worldStateRo))
			    {
				    phaseEvaluationBlockOffset += aiState.EvaluationBlocks.Count;
			    }
			    foreach (var aiState in bestAIPhase.AiStatesRo)
			    {
				    phaseEvaluationBlockOffset -= aiState.EvaluationBlocks.Count;
			    }
		    }

		    return bestAIPhase != null ? bestAIPhase.AiStatesRo : DefaultAIStatesRo(entityHandle, worldStateRo);
	    }

	    /// <summary>
	    /// Reads the entity's behavior index from the combat DB. Zero, a negative index, or an
	    /// index past the last alternate falls back to the base data. With three alternates, index
	    /// 2 returns alternateAIBehaviorData[1] and index 4 returns the base data.
	    /// </summary>
	    private AIBehaviorData GetAIBehaviorData(EntityHandle entityHandle, WorldState.IReadonly worldStateRo)
	    {
		    int currentBehaviorIndex = worldStateRo.GetUnitCombatDBRo().GetCurrentAIBehaviorIndex(entityHandle);
		    if (currentBehaviorIndex <= 0 || alternateAIBehaviorData.Count <= currentBehaviorIndex - 1)
		    {
			    return aiBehaviorData; // default, or behavior index out of range
		    }

		    return alternateAIBehaviorData[currentBehaviorIndex - 1];
	    }
    }
}
