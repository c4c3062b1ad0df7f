/*
 * Describes one difficulty tier as serialized data: its localized name key, threshold and number,
 * the helpers, team and enemy status effects, season rewards, boss and group modifiers, mutators
 * and balance settings tied to it. Almost every member passes a field through unchanged. The four
 * boss and group getters reach one level in and return the status effect list held by a
 * ChallengeTierStatusEffectData. TryGetAvailableBookMutators reports whether the book mutator list
 * is set.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// This is a data structure that goes in a DifficultyData
    /// </summary>
    public sealed class DifficultyTierData : BaseData, INameable
    {

        /// <summary>
        /// FormerlySerializedAs lets data serialized under difficultyLevelName load into this
        /// field.
        /// </summary>
        [SerializeField]
        [Localize]
        [FormerlySerializedAs("difficultyLevelName")]
        private string tierName = String.Empty;
        [SerializeField] private HelperData newHelperData;
        [SerializeField] private List<HelperData> helperDatas = new List<HelperData>();
        [SerializeField] private int startingThreshold;
        [SerializeField] private int tierNumber;
        [SerializeField] private List<PlayerLevelStatusEffectData> teamStatusEffectData = new List<PlayerLevelStatusEffectData>();
        [SerializeField] private List<EnemyLevelStatusEffectData> enemyStatusEffectData = new List<EnemyLevelStatusEffectData>();

        /// <summary>
        /// A new asset starts at 30 until serialized data overwrites it.
        /// </summary>
        [SerializeField] private int currentLevelDelta = 30;

        [SerializeField] private SeasonRewardData soloSeasonReward;
        [SerializeField] private SeasonRewardData mpSeasonReward;

        [SerializeField] private ChallengeTierStatusEffectData bossAffixes;
        [SerializeField] private ChallengeTierStatusEffectData bossSuffixes;
        [SerializeField] private ChallengeTierStatusEffectData bossBonuses;

        [SerializeField] private ChallengeTierStatusEffectData groupSuffixes;
        /// <summary>
        /// Starts at 1 on a new asset.
        /// </summary>
        [SerializeField] private int enemyUnitTypeSuffixCountToApply = 1;
        [SerializeField] private StatusEffectEntryData groupBuff;

        [SerializeField] private StageMutatorListData availableBookMutators;

        [SerializeField] private PlayerCountBalanceData playerCountBalanceData;

        [SerializeField] private List<CurrencyAmount> startingPlayerCurrencyAmounts;

        [SerializeField] private RankBalanceMultipliers rankBalanceMultipliers;

        [SerializeField] private List<StageMutatorData> difficultyTierMutators = new List<StageMutatorData>();

        /// <summary>
        /// bossAffixes is dereferenced without a null check, so each of these four
        /// ChallengeTierStatusEffectData fields must be assigned before its getter is called.
        /// </summary>
        public IReadOnlyList<StatusEffectEntryData> GetBossAffixes()
        {
            return bossAffixes.StatusEffectData;
        }

        public IReadOnlyList<StatusEffectEntryData> GetBossSuffixes()
        {
            return bossSuffixes.StatusEffectData;
        }

        public IReadOnlyList<StatusEffectEntryData> GetBossBonuses()
        {
            return bossBonuses.StatusEffectData;
        }

        public IReadOnlyList<StatusEffectEntryData> GetGroupSuffixes()
        {
            return groupSuffixes.StatusEffectData;
        }

        public int GetEnemyUnitTypeSuffixCountToApply()
        {
            return enemyUnitTypeSuffixCountToApply;
        }

        public StatusEffectEntryData GetGroupBuff()
        {
            return groupBuff;
        }

        public bool TryGetAvailableBookMutators(out StageMutatorListData value)
        {
            // True only when the field differs from its type's default, so an unassigned field
            // reports false. value is written in both cases, so read it only after a true result.
            bool hasValidValue = availableBookMutators != default(StageMutatorListData);
            value = availableBookMutators;

            return hasValidValue;
        }
        public string NameKey => tierName;
        public IReadOnlyList<HelperData> HelperDatas => helperDatas;
        public HelperData NewHelperData => newHelperData;
        public int StartingThreshold => startingThreshold;
        public int TierNumber => tierNumber;
        public IReadOnlyList<PlayerLevelStatusEffectData> TeamStatusEffectData => teamStatusEffectData;
        public IReadOnlyList<EnemyLevelStatusEffectData> EnemyStatusEffectData => enemyStatusEffectData;
        public int CurrentLevelDelta => currentLevelDelta;
        public SeasonRewardData SoloSeasonReward => soloSeasonReward;
        public SeasonRewardData MpSeasonReward => mpSeasonReward;
        public PlayerCountBalanceData PlayerCountBalanceData => playerCountBalanceData;
        /// <summary>
        /// Unlike the other lists, this field has no initializer, so its contents come only from
        /// serialized data.
        /// </summary>
        public IReadOnlyList<CurrencyAmount> StartingPlayerCurrencyAmounts => startingPlayerCurrencyAmounts;
        public RankBalanceMultipliers RankBalanceMultipliers => rankBalanceMultipliers;
        public IReadOnlyList<StageMutatorData> DifficultyTierMutators => difficultyTierMutators;
    }

}
