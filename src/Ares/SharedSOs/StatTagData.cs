/*
 * Serialized asset that links action tags to stats for several uses: damage multipliers,
 * weaknesses, flat resistances, draft find multipliers, guaranteed ability finds, and a bonus
 * ticket curve keyed by stat thresholds. Six flags switch the tag-based draft bonuses on for each
 * kind of draft. The nested entry classes only store and return values. The lists are exposed as
 * IEnumerable over the live serialized lists, so iteration follows the order set on the asset, and
 * no lookup, sorting or deduplication happens here.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// Adds a Create menu entry in the Unity editor so that instances can be made as assets with
    /// this default file name.
    /// </summary>
    [CreateAssetMenu(fileName = "StatTagData", menuName = "Artemis/StatTagData")]
    public sealed class StatTagData : BaseData
    {
        /// <summary>
        /// Pairs a required action tag with an optional stat and a damage multiplier. Both the stat
        /// tag list and the weakness list use it.
        /// </summary>
        [Serializable]
        public class StatTagDataEntry
        {
            [SerializeField] [AssertNotNull]
            private ActionTagData actionTag;
            [SerializeField]
            private StatData statData;
            /// <summary>
            /// Stored as a FixWrapper for serialization and converted to Fix on each
            /// GetDamageMultiplier call. It defaults to one, a neutral factor when multiplied (7 ×
            /// 1 = 7).
            /// </summary>
            [SerializeField] private FixWrapper damageMultiplier = FixWrapper.One;
            public ActionTagData GetActionTag() => actionTag;
            public StatData GetStatData() => statData;
            public Fix GetDamageMultiplier() => damageMultiplier.ToFix();
        }

        /// <summary>
        /// Same tag and stat pair as StatTagDataEntry but with no multiplier. Only the resistance
        /// list uses it.
        /// </summary>
        [Serializable]
        public class FlatStatTagDataEntry
        {
            [SerializeField] [AssertNotNull]
            private ActionTagData actionTag;
            [SerializeField]
            private StatData statData;
            public ActionTagData GetActionTag() => actionTag;
            public StatData GetStatData() => statData;
        }
        
        /// <summary>
        /// Carries a stat and a multiplier without an action tag. The binding-only list is built
        /// from these.
        /// </summary>
        [Serializable]
        public class StatTagDamageMultiplierDataEntry
        {
            [SerializeField]
            private StatData statData;
            [SerializeField] private FixWrapper damageMultiplier = FixWrapper.One;
            public StatData GetStatData() => statData;
            public Fix GetDamageMultiplier() => damageMultiplier.ToFix();
        }

        [Serializable]
        public class StatTagFindMultiplierDataEntry
        {
            [SerializeField, AssertNotNull] private ActionTagData actionTag;
            [SerializeField, AssertNotNull] private StatData statData;
            /// <summary>
            /// Serialized as a Fix directly, unlike the FixWrapper damage multipliers, and defaults
            /// to Fix.One.
            /// </summary>
            [SerializeField] private Fix findMultiplier = Fix.One;
            public ActionTagData ActionTag => actionTag;
            public StatData StatData => statData;
            public Fix FindMultiplier => findMultiplier;
        }
        
        [Serializable]
        public class StatTagGuaranteedAbilityFindDataEntry
        {
            [SerializeField, AssertNotNull] private ActionTagData actionTag;
            [SerializeField, AssertNotNull] private StatData statData;
            public ActionTagData ActionTag => actionTag;
            public StatData StatData => statData;
        }
        
        /// <summary>
        /// One point of a curve: a stat threshold and the extra tickets attached to it. Entries are
        /// kept in serialized order and are not sorted here, so any ordering by threshold must come
        /// from how the asset is filled in.
        /// </summary>
        [Serializable]
        public class StatTagFindBonusTicketCurveEntry
        {
            [SerializeField] private int statThreshold;
            [SerializeField] private int additionalTickets;
            public int StatThreshold => statThreshold;
            public int AdditionalTickets => additionalTickets;
        }
        
        [SerializeField] private List<StatTagDataEntry> statTagEntries = new List<StatTagDataEntry>();
        [SerializeField] private List<StatTagDamageMultiplierDataEntry> bindingOnlyMultiplierStats = new List<StatTagDamageMultiplierDataEntry>();
        /// <summary>
        /// Shares its entry type with statTagEntries, so weakness entries also carry a damage
        /// multiplier.
        /// </summary>
        [SerializeField] private List<StatTagDataEntry> weaknessTagEntries = new List<StatTagDataEntry>();
        [SerializeField] private List<FlatStatTagDataEntry> resistanceTagEntries = new List<FlatStatTagDataEntry>();
        [SerializeField] private List<StatTagFindMultiplierDataEntry> draftFindMultiplierStatTagEntries = new List<StatTagFindMultiplierDataEntry>();
        [SerializeField] private List<StatTagGuaranteedAbilityFindDataEntry> guaranteedAbilityFindDataEntries = new List<StatTagGuaranteedAbilityFindDataEntry>();
        [SerializeField] private List<StatTagFindBonusTicketCurveEntry> draftFindBonusTicketCurveEntries = new List<StatTagFindBonusTicketCurveEntry>();
        [SerializeField] private bool enableAbilityUnlockDraftFindBonusForTags;
        [SerializeField] private bool enableAbilityUpgradeDraftFindBonusForTags;
        [SerializeField] private bool enableAbilityUpgradeSingleRandomDraftFindBonusForTags;
        [SerializeField] private bool enableStatusEffectUnlockDraftFindBonusForTags;
        [SerializeField] private bool enableItemDraftFindBonusForTags;
        [SerializeField] private bool enableGuaranteedAbilityDraftForTags;

        public bool EnableAbilityUnlockDraftFindBonusForTags => enableAbilityUnlockDraftFindBonusForTags;
        public bool EnableAbilityUpgradeDraftFindBonusForTags => enableAbilityUpgradeDraftFindBonusForTags;
        public bool EnableAbilityUpgradeSingleRandomDraftFindBonusForTags => enableAbilityUpgradeSingleRandomDraftFindBonusForTags;
        public bool EnableStatusEffectUnlockDraftFindBonusForTags => enableStatusEffectUnlockDraftFindBonusForTags;
        public bool EnableItemDraftFindBonusForTags => enableItemDraftFindBonusForTags;
        public bool EnableGuaranteedAbilityDraftForTags => enableGuaranteedAbilityDraftForTags;
        
        public IEnumerable<StatTagDataEntry> StatTagEntries => statTagEntries;
        public IEnumerable<StatTagDamageMultiplierDataEntry> BindingOnlyMultiplierStats => bindingOnlyMultiplierStats;
        public IEnumerable<StatTagDataEntry> WeaknessTagEntries => weaknessTagEntries;
        public IEnumerable<FlatStatTagDataEntry> ResistanceTagEntries => resistanceTagEntries;
        public IEnumerable<StatTagFindMultiplierDataEntry> DraftFindMultiplierStatTagEntries => draftFindMultiplierStatTagEntries;
        public IEnumerable<StatTagGuaranteedAbilityFindDataEntry> GuaranteedAbilityFindDataEntry => guaranteedAbilityFindDataEntries;
        public IEnumerable<StatTagFindBonusTicketCurveEntry> DraftFindBonusTicketCurveEntries => draftFindBonusTicketCurveEntries;
    }
}
