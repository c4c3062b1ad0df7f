using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    public enum StageRecordCustomVariable
    {
    }

    public enum EncounterTierLimit
    {
        Any = -1,
    }

    public sealed class AIBehaviorData : BaseData
    {
        [SerializeField] private bool overrideDefaultMovementWeights;
        [SerializeField] private AIMovementBehavior aiMovementBehavior = new AIMovementBehavior();
        [SerializeField] private List<AIEvaluationBlock> aiMidTurnOnSpawnEvaluationBlocks = new List<AIEvaluationBlock>();
        [SerializeField] private List<AIPhase> aiPhases = new List<AIPhase>();
        [SerializeField] private List<AIState> defaultAIStates = new List<AIState>();
        [SerializeField] private string aiDefaultState = string.Empty;
        [SerializeField] private bool canFlee;

        public bool OverrideDefaultMovementWeights => overrideDefaultMovementWeights;
        public AIMovementBehavior AIMovementBehavior => aiMovementBehavior;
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
        [SerializeField] private BaseData item;

        /// <summary>
        /// The item this loot hands out, when it is one that can sit in an inventory.
        /// </summary>
        public bool TryGetLoot(out IItemable itemData, out Type itemDataType)
        {
            itemData = item as IItemable;
            itemDataType = itemData?.GetType();
            return itemData != null;
        }
    }

    public sealed class LootTicketData : BaseData
    {
    }

    public sealed class PlayerLevelBalanceData : BaseData
    {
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

    [Serializable]
    public sealed class AIEvaluationBlock
    {
    }

    [Serializable]
    public sealed class AIMovementBehavior
    {
    }

    [Serializable]
    public sealed class AIPhase
    {
        [SerializeField] private bool useLiteralHpThreshold;
        [SerializeField] private FixWrapper hpThreshold;
        [SerializeField] private StatusEffectData statusEffectCondition;
        [SerializeField] private List<AIState> aiStates = new List<AIState>();

        /// <summary>
        /// When set, HpThreshold is hit points; otherwise it is a percent of max health.
        /// </summary>
        public bool UseLiteralHpThreshold => useLiteralHpThreshold;
        public Fix HpThreshold => hpThreshold.ToFix();
        public StatusEffectData StatusEffectCondition => statusEffectCondition;
        public IReadOnlyList<AIState> AiStatesRo => aiStates;
    }

    [Serializable]
    public sealed class AIState
    {
        [SerializeField] private List<AIEvaluationBlock> evaluationBlocks = new List<AIEvaluationBlock>();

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

    [Serializable]
    public sealed class DifficultyBalanceMultipliers
    {
    }

    [Serializable]
    public sealed class EnemyLevelStatusEffectData
    {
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
