/*
 * Game data definitions of two kinds: classes derived from BaseData, and nested [Serializable]
 * classes that those classes hold as fields. State sits in private serialized fields and is read
 * through properties or getters. Lists come out as IReadOnlyList views of the stored list.
 * Fixed-point values are stored as FixWrapper and turned into Fix on each read. AI behaviour nests
 * downward: AIBehaviorData holds phases and default states, an AIPhase holds states, an AIState
 * holds evaluation blocks, and a block holds actions; LootData reaches its item through
 * TryGetLoot, and InteractionRequireItemCondition points at a LootData.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// It has no members, so its default value is 0, which has no name.
    /// </summary>
    public enum StageRecordCustomVariable
    {
    }

    public enum EncounterTierLimit
    {
        /// <summary>
        /// At -1 this member stays apart from default(EncounterTierLimit), which is 0 and has no
        /// name of its own.
        /// </summary>
        Any = -1,
    }

    public sealed class AIBehaviorData : BaseData
    {
        [SerializeField] private bool overrideDefaultMovementWeights;
        /// <summary>
        /// Created with each instance, so on a new object AIMovementBehavior returns an object, not
        /// null.
        /// </summary>
        [SerializeField] private AIMovementBehavior aiMovementBehavior = new AIMovementBehavior();
        /// <summary>
        /// All the lists start empty, so callers can walk them on a newly built object without a
        /// null check.
        /// </summary>
        [SerializeField] private List<AIEvaluationBlock> aiMidTurnOnSpawnEvaluationBlocks = new List<AIEvaluationBlock>();
        [SerializeField] private List<AIPhase> aiPhases = new List<AIPhase>();
        [SerializeField] private List<AIState> defaultAIStates = new List<AIState>();
        /// <summary>
        /// Stored as text, not as an AIState reference, and empty rather than null until it is set.
        /// </summary>
        [SerializeField] private string aiDefaultState = string.Empty;
        [SerializeField] private bool canFlee;

        public bool OverrideDefaultMovementWeights => overrideDefaultMovementWeights;
        public AIMovementBehavior AIMovementBehavior => aiMovementBehavior;
        /// <summary>
        /// Returns the stored list through the read-only interface, not a copy: callers cannot add
        /// to it through this property, but they do see any later change to the list.
        /// </summary>
        public IReadOnlyList<AIEvaluationBlock> AIMidTurnOnSpawnEvaluationBlocksRo => aiMidTurnOnSpawnEvaluationBlocks;
        public IReadOnlyList<AIPhase> AIPhasesRo => aiPhases;
        public IReadOnlyList<AIState> DefaultAIStatesRo => defaultAIStates;
        public string AIDefaultState => aiDefaultState;
        public bool CanFlee => canFlee;
    }

    public sealed class AbilityAscensionDraftData : BaseData
    {
    }

    public sealed class ActionTagData : BaseData
    {
    }

    public sealed class BlightData : BaseData
    {
    }

    public sealed class BoostedXpBalanceData : BaseData
    {
    }

    public sealed class ChallengeRatingStageDifficultyMap : BaseData
    {
    }

    public sealed class ChallengeTierStatusEffectData : BaseData
    {
        [SerializeField] private List<StatusEffectEntryData> statusEffectData = new List<StatusEffectEntryData>();

        public IReadOnlyList<StatusEffectEntryData> StatusEffectData => statusEffectData;
    }

    public sealed class HealthOrbData : BaseData
    {
    }

    public sealed class ItemDraftCostData : BaseData
    {
    }

    public sealed class ItemDraftData : BaseData
    {
    }

    public sealed class LootData : BaseData
    {
        /// <summary>
        /// Typed as BaseData, so any data asset can be assigned here; only an item that implements
        /// IItemable comes out of TryGetLoot.
        /// </summary>
        [SerializeField] private BaseData item;

        /// <summary>
        /// The item this loot hands out, when it is one that can sit in an inventory.
        /// </summary>
        public bool TryGetLoot(out IItemable itemData, out Type itemDataType)
        {
            // The as-cast gives null both when no item is set and when the item does not implement
            // IItemable.
            itemData = item as IItemable;
            // The runtime type of the item, such as a concrete derived class, not the interface;
            // null when the cast failed.
            itemDataType = itemData?.GetType();
            // On false, both out values are null.
            return itemData != null;
        }
    }

    public sealed class LootTicketData : BaseData
    {
    }

    public sealed class PlayerLevelBalanceData : BaseData
    {
        /// <summary>
        /// Returned exactly as stored; an unset field reads 0.
        /// </summary>
        [SerializeField] private int xpRequiredForLevelUp;

        public int GetXpRequiredForLevelUp() => xpRequiredForLevelUp;
    }

    public sealed class SelectionShapeOverride : BaseData
    {
    }

    public sealed class SetBonusListData : BaseData
    {
    }

    public sealed class StageBookData : BaseData
    {
    }

    /// <summary>
    /// One action an AI unit may take in an evaluation block.
    /// </summary>
    [Serializable]
    public sealed partial class AIAction
    {
    }

    [Serializable]
    public sealed class AIEvaluationBlock
    {
        [SerializeField] private List<AIAction> actions = new List<AIAction>();

        /// <summary>
        /// Hands back the stored list itself, so a caller walking it sees the current actions in
        /// their stored order.
        /// </summary>
        public IReadOnlyList<AIAction> GetActions() => actions;
    }

    [Serializable]
    public sealed class AIMovementBehavior
    {
    }

    [Serializable]
    public sealed class AIPhase
    {
        [SerializeField] private bool useLiteralHpThreshold;
        /// <summary>
        /// Unlike the difficulty multipliers, it has no initializer, so an unset threshold reads as
        /// default(Fix).
        /// </summary>
        [SerializeField] private FixWrapper hpThreshold;
        /// <summary>
        /// An unset reference reads as null.
        /// </summary>
        [SerializeField] private StatusEffectData statusEffectCondition;
        [SerializeField] private List<AIState> aiStates = new List<AIState>();

        /// <summary>
        /// When set, HpThreshold is hit points; otherwise it is a percent of max health.
        /// </summary>
        public bool UseLiteralHpThreshold => useLiteralHpThreshold;
        /// <summary>
        /// Converted on every read; how the value is read depends on UseLiteralHpThreshold.
        /// </summary>
        public Fix HpThreshold => hpThreshold.ToFix();
        public StatusEffectData StatusEffectCondition => statusEffectCondition;
        public IReadOnlyList<AIState> AiStatesRo => aiStates;
    }

    [Serializable]
    public sealed class AIState
    {
        [SerializeField] private string name = string.Empty;

        public string Name => name;

        [SerializeField] private List<AIEvaluationBlock> evaluationBlocks = new List<AIEvaluationBlock>();

        /// <summary>
        /// The blocks come back in their stored order.
        /// </summary>
        public IReadOnlyList<AIEvaluationBlock> EvaluationBlocks => evaluationBlocks;
    }

    [Serializable]
    public sealed class AttributeEntryListReference
    {
    }

    [Serializable]
    public sealed class CombatEncounterRewardData
    {
    }

    /// <summary>
    /// Scales for enemies, bosses, villains, loot and opportunity; each starts at one, so an
    /// untuned entry leaves values unscaled.
    /// </summary>
    [Serializable]
    public sealed class DifficultyBalanceMultipliers
    {
        [SerializeField] private FixWrapper bossMaxHealthScale = FixWrapper.One;
        [SerializeField] private FixWrapper bossAttackMultiplier = FixWrapper.One;
        [SerializeField] private FixWrapper villainMaxHealthScale = FixWrapper.One;
        [SerializeField] private FixWrapper villainAttackMultiplier = FixWrapper.One;
        [SerializeField] private FixWrapper enemyMaxHealthScale = FixWrapper.One;
        [SerializeField] private FixWrapper enemyAttackMultiplier = FixWrapper.One;
        [SerializeField] private FixWrapper enemyDirectAttackMultiplier = FixWrapper.One;
        [SerializeField] private FixWrapper enemyXPMultiplier = FixWrapper.One;
        /// <summary>
        /// The minimum and the maximum are kept as two independent fields, and this class does not
        /// order them.
        /// </summary>
        [SerializeField] private FixWrapper runCurrencyLootMinMultiplier = FixWrapper.One;
        [SerializeField] private FixWrapper runCurrencyLootMaxMultiplier = FixWrapper.One;
        [SerializeField] private FixWrapper opportunityOnAbilityUseMultiplier = FixWrapper.One;

        public Fix GetBossMaxHealthScale() => bossMaxHealthScale.ToFix();
        public Fix GetBossAttackMultiplier() => bossAttackMultiplier.ToFix();
        public Fix GetVillainMaxHealthScale() => villainMaxHealthScale.ToFix();
        public Fix GetVillainAttackMultiplier() => villainAttackMultiplier.ToFix();
        public Fix GetEnemyMaxHealthScale() => enemyMaxHealthScale.ToFix();
        public Fix GetEnemyAttackMultiplier() => enemyAttackMultiplier.ToFix();
        public Fix GetEnemyDirectAttackMultiplier() => enemyDirectAttackMultiplier.ToFix();
        public Fix GetEnemyXPMultiplier() => enemyXPMultiplier.ToFix();
        public Fix GetRunCurrencyLootMinMultiplier() => runCurrencyLootMinMultiplier.ToFix();
        public Fix GetRunCurrencyLootMaxMultiplier() => runCurrencyLootMaxMultiplier.ToFix();
        public Fix GetOpportunityOnAbilityUseMultiplier() => opportunityOnAbilityUseMultiplier.ToFix();
    }

    /// <summary>
    /// A status effect for enemies at a difficulty tier, with the enemy scaling models it applies
    /// to and whether it adds to the effects of lower tiers.
    /// </summary>
    [Serializable]
    public sealed class EnemyLevelStatusEffectData
    {
        [SerializeField] private StatusEffectData statusEffectData;
        [SerializeField] private bool isAdditive;
        /// <summary>
        /// The enum's only member, Everything, is 0, so an entry that was never set holds
        /// Everything.
        /// </summary>
        [SerializeField] private StageMutatorEnemyScalingModelFilter stageMutatorEnemyScalingModelFilter;

        public StatusEffectData StatusEffectData => statusEffectData;
        public bool IsAdditive => isAdditive;
        public StageMutatorEnemyScalingModelFilter StageMutatorEnemyScalingModelFilter => stageMutatorEnemyScalingModelFilter;
    }

    [Serializable]
    public sealed class EquipmentListData
    {
    }

    [Serializable]
    public sealed class EquipmentTypeToReservedAbilitySlotIndexMapData
    {
    }

    [Serializable]
    public sealed class FilteredPlayerRecordUpdateFilterParameters
    {
    }

    [Serializable]
    public sealed class FilteredPlayerRecordUpdateList
    {
    }

    [Serializable]
    public sealed class InteractionRequireItemCondition
    {
        /// <summary>
        /// It holds the LootData itself, so the required item is reached through its TryGetLoot.
        /// </summary>
        [SerializeField] private LootData itemData;

        public LootData ItemData => itemData;
    }

    [Serializable]
    public sealed class InteractionStateConditions
    {
    }

    [Serializable]
    public sealed class InteractionStateTransition
    {
    }

    [Serializable]
    public sealed class ItemValueBalanceData
    {
    }

    [Serializable]
    public sealed class LifePointsData
    {
    }

    [Serializable]
    public sealed class LootGenData
    {
    }

    [Serializable]
    public sealed class LootListFilterPair
    {
    }

    [Serializable]
    public sealed class NpcChatterData
    {
    }


    [Serializable]
    public sealed class StatusEffectStackPair
    {
    }

    [Serializable]
    public sealed class VestigeSetTier
    {
    }
}
