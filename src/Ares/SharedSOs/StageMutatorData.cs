/*
 * Serialized settings for one stage mutator: a list of mutator elements, a difficulty adjustment,
 * run currency and glyph amounts granted on selection, daily challenge tags and weight, an
 * optional forced random draft setup, and allow and block ID lists for draft vestiges and
 * abilities. Values are only read back through getters, and the only check made here is a null
 * test on the draft data.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class StageMutatorData : BaseData, INameable
    {
        [SerializeField] private List<StageMutatorDataElement> mutatorElements = new List<StageMutatorDataElement>();
        [SerializeField] private int difficultyAdjustment;
        /// <summary>
        /// Marked required: NameKey and DebugName both read through it and throw if it is left
        /// unassigned.
        /// </summary>
        [SerializeField, AssertNotNull] private HelperData helperData;
        [SerializeField] private int runCurrencyGainedOnSelection;
        [SerializeField] private int glyphsGainedOnSelection;
        [SerializeField] private List<string> dailyChallengeTags = new List<string>();
        /// <summary>
        /// Starts at 1 for new instances rather than 0.
        /// </summary>
        [SerializeField] private float dailyChallengeWeight = 1f;
        [SerializeField] private int abilityDraftForcedRandomDraftCount;
        [SerializeField] private AbilityDraftData abilityDraftDataForRandomDraft;
        /// <summary>
        /// The four draft filter lists store string IDs rather than object references, and each
        /// attribute pairs its list with a label and the type those IDs belong to.
        /// </summary>
        [SerializeField, ScriptableObjectToGuidList("Allowed Draft Vestige Tag", typeof(ActionTagData))] private List<string> allowedDraftVestigeActionTagDataIds = new List<string>();
        [ScriptableObjectToGuidList("Blocked Draft Vestige", typeof(EquipmentData))]
        [SerializeField] private List<string> blockedDraftVestigeDataIds = new List<string>();
        [ScriptableObjectToGuidList("Allowed Draft Ability Tag", typeof(ActionTagData))]
        [SerializeField] private List<string> allowedDraftAbilityActionTagDataIds = new List<string>();
        [SerializeField, ScriptableObjectToGuidList("Blocked Draft Ability", typeof(AbilityData))] private List<string> blockedDraftAbilityDataIds = new List<string>();
        [SerializeField] private bool isHiddenFromUI;

        public string NameKey => helperData.NameKey;
        /// <summary>
        /// Combines the Unity object name, the helper's name key and the Guid, so it also depends
        /// on helperData being assigned.
        /// </summary>
        public string DebugName => $"StageMutatorData-{name} ({NameKey} {Guid})";
        public int DifficultyAdjustment => difficultyAdjustment;
        /// <summary>
        /// Returns the serialized list itself rather than a copy, so a caller's changes alter this
        /// instance's data.
        /// </summary>
        public List<StageMutatorDataElement> MutatorElements => mutatorElements;
        public HelperData HelperData => helperData;
        public int RunCurrencyGainedOnSelection => runCurrencyGainedOnSelection;
        public int GlyphsGainedOnSelection => glyphsGainedOnSelection;
        public int AbilityDraftForcedRandomDraftCount => abilityDraftForcedRandomDraftCount;

        /// <summary>
        /// Sets value to the field either way and returns true only when a draft data asset is
        /// assigned, so callers should test the result before using value.
        /// </summary>
        public bool TryGetAbilityDraftData(out AbilityDraftData value)
        {
            bool hasValue = abilityDraftDataForRandomDraft != null;
            value = abilityDraftDataForRandomDraft;
            return hasValue;
        }

        public bool IsHiddenFromUI => isHiddenFromUI;

        public List<string> GetDailyChallengeTags() => dailyChallengeTags;
        public float GetDailyChallengeWeight() => dailyChallengeWeight;

        public IReadOnlyList<string> AllowedDraftVestigeActionTagDataIds => allowedDraftVestigeActionTagDataIds;
        public IReadOnlyList<string> BlockedDraftVestigeDataIds => blockedDraftVestigeDataIds;

        public IReadOnlyList<string> AllowedDraftAbilityActionTagDataIds => allowedDraftAbilityActionTagDataIds;
        public IReadOnlyList<string> BlockedDraftAbilityDataIds => blockedDraftAbilityDataIds;
    }
}
