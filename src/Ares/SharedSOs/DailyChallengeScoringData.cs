/*
 * Holds daily challenge scoring settings: points for a run victory and a penalty for a loss, a
 * villain turn count before turn penalties apply, per-encounter and per-currency scoring lists,
 * threshold tables for glyphs, kwillings and HP, and one quest completion entry. The encounter and
 * currency lists are private and reached only through the TryGet lookups, which scan in list order
 * and return the first match. The nested serializable classes are plain read-only holders filled
 * from the asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FixedPointy;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    [CreateAssetMenu(fileName = "DailyChallengeScoringData", menuName = "Artemis/DailyChallengeScoringData")]
    public class DailyChallengeScoringData : BaseData {
        public int PointsForRunVictory => this.pointsForRunVictory;
        public int PointPenaltyForRunLoss => this.pointPenaltyForRunLoss;
        public int VillainTurnsBeforeTurnPenaltyApplies => this.villainTurnsBeforeTurnPenaltyApplies;
        public BooleanScoringEntry QuestCompletionScoringData => this.questCompletionScoringData;
        public DailyChallengeGenericThresholdScoringData GlyphThresholdScoringData => this.glyphThresholdScoringData;
        public DailyChallengeGenericThresholdScoringData KwillingsThresholdScoringData => this.kwillingsThresholdScoringData;
        public DailyChallengeGenericThresholdScoringData HpThresholdScoringData => this.hpThresholdScoringData;

        /// <summary>
        /// Searches in three passes of decreasing specificity, and within a pass the first matching
        /// list entry wins. For example, with challenge type X and tier 2 it returns the first (X,
        /// 2) entry, failing that the first (X, Any) entry, failing that the first (None, Any)
        /// catch-all. It returns false with a null result only when no catch-all exists. A call
        /// with None and the Any tier value makes all three passes test the same condition.
        /// </summary>
        public bool TryGetScoringDataForEncounter(CombatEncounterChallengeType challengeType, int tier, out DailyChallengeEncounterScoringData result) {
            // First do a search for exact matches
            foreach (var scoringData in this.encounterScoringData) {
                if (scoringData.ChallengeType == challengeType && scoringData.Tier == tier) {
                    result = scoringData;
                    return true;
                }
            }
            // Then do a search for ChallengeType matches of EncounterTierLimit.Any
            foreach (var scoringData in this.encounterScoringData) {
                // The Any tier is stored as the enum's int value in the same tier field, so the
                // comparison is plain integer equality.
                if (scoringData.ChallengeType == challengeType && scoringData.Tier == (int)EncounterTierLimit.Any) {
                    result = scoringData;
                    return true;
                }
            }
            // Then just search for a EncounterTierLimit.Any and CombatEncounterType.None (for random combats and/or types without specific scoring)
            foreach (var scoringData in this.encounterScoringData) {
                // Ignores the requested type and tier; because new entries default to None and
                // Any, an entry left at its defaults acts as this fallback.
                if (scoringData.ChallengeType == CombatEncounterChallengeType.None && scoringData.Tier == (int)EncounterTierLimit.Any) {
                    result = scoringData;
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Single pass returning the first entry with the matching currency type; later duplicates
        /// are never reached, and an absent type yields false and null.
        /// </summary>
        public bool TryGetScoringDataForCurrency(CurrencyType currencyType, out DailyChallengeCurrencyScoringData result) {
            foreach (var currencyScoringData in this.currencyScoringData) {
                if (currencyScoringData.CurrencyType == currencyType) {
                    result = currencyScoringData;
                    return true;
                }
            }

            result = null;
            return false;
        }

        [SerializeField]
        private List<DailyChallengeEncounterScoringData> encounterScoringData = new List<DailyChallengeEncounterScoringData>();
        [SerializeField]
        private int pointsForRunVictory;
        [SerializeField]
        private int pointPenaltyForRunLoss;
        [SerializeField]
        private int villainTurnsBeforeTurnPenaltyApplies;
        [SerializeField]
        private List<DailyChallengeCurrencyScoringData> currencyScoringData = new List<DailyChallengeCurrencyScoringData>();

        [SerializeField]
        private DailyChallengeGenericThresholdScoringData glyphThresholdScoringData = new DailyChallengeGenericThresholdScoringData();
        [SerializeField]
        private DailyChallengeGenericThresholdScoringData kwillingsThresholdScoringData = new DailyChallengeGenericThresholdScoringData();
        [SerializeField]
        private DailyChallengeGenericThresholdScoringData hpThresholdScoringData = new DailyChallengeGenericThresholdScoringData();
        [SerializeField]
        private BooleanScoringEntry questCompletionScoringData = new BooleanScoringEntry();
    }

    [Serializable]
    public class DailyChallengeEncounterScoringData {
        public CombatEncounterChallengeType ChallengeType => this.challengeType;
        public int Tier => this.tier;
        public int PointsForVictory => this.pointsForVictory;
        public int PointsReducedPerTurn => this.pointsReducedPerTurn;
        /// <summary>
        /// Converts the serialized wrapper to Fix on every read; the wrapper starts at Fix.One, so
        /// an untouched entry gives a multiplier of one.
        /// </summary>
        public Fix PenaltyPerHpLostMultiplier => this.penaltyPerHpLostMultiplier.ToFix();
        public int MaxHpLostTracked => this.maxHpLostTracked;
        public int NoDamageTakenBonus => this.noDamageTakenBonus;

        [SerializeField]
        private CombatEncounterChallengeType challengeType = CombatEncounterChallengeType.None;
        /// <summary>
        /// Defaults to the Any tier, so an entry matches every tier of its challenge type unless
        /// narrowed.
        /// </summary>
        [SerializeField]
        private int tier = (int)EncounterTierLimit.Any;
        [SerializeField]
        private int pointsForVictory;
        [SerializeField]
        private int pointsReducedPerTurn;
        [SerializeField]
        private FixWrapper penaltyPerHpLostMultiplier = new FixWrapper(Fix.One);
        [SerializeField]
        private int maxHpLostTracked;
        [SerializeField]
        private int noDamageTakenBonus;
    }

    [Serializable]
    public class DailyChallengeCurrencyScoringData {
        public CurrencyType CurrencyType => this.currencyType;
        /// <summary>
        /// Stored as a fixed-point value, so points per leftover unit can be fractional.
        /// </summary>
        public Fix PointsPerLeftoverCurrency => this.pointsPerLeftoverCurrency;

        [SerializeField]
        private CurrencyType currencyType;
        [SerializeField]
        private Fix pointsPerLeftoverCurrency;
    }

    [Serializable]
    public class DailyChallengeGenericThresholdScoringData {
        public bool IsCumulative => this.isCumulative;
        public bool VictoryRequired => this.victoryRequired;
        /// <summary>
        /// Entries are exposed read-only in serialized order; nothing here sorts them by threshold.
        /// </summary>
        public IReadOnlyList<DailyChallengeGenericScoringEntry> Entries => this.entries;
        public string LocalizedCumulativeScoreNameKey => this.localizedCumulativeScoreName;

        [SerializeField]
        [Localize(false)]
        private string localizedCumulativeScoreName = string.Empty;
        [SerializeField]
        private bool isCumulative;
        [SerializeField]
        private bool victoryRequired;
        [SerializeField]
        private List<DailyChallengeGenericScoringEntry> entries = new List<DailyChallengeGenericScoringEntry>();
    }

    [Serializable]
    public class DailyChallengeGenericScoringEntry {
        public int Threshold => this.threshold;
        public int Score => this.score;
        public string LocalizedNonCumulativeScoreNameOverrideKey => this.localizedNonCumulativeScoreNameOverride;

        [SerializeField]
        [Localize(false)]
        private string localizedNonCumulativeScoreNameOverride = string.Empty;
        [SerializeField]
        private int threshold;
        [SerializeField]
        private int score;
    }

    [Serializable]
    public class BooleanScoringEntry {
        public int Score => this.score;
        public string LocalizedScoreNameKey => this.localizedScoreName;

        [SerializeField]
        [Localize(false)]
        private string localizedScoreName = string.Empty;
        [SerializeField]
        private int score;
    }
}
