/*
 * Configures a passive upgrade draft: the normal choice lists, a separate first-column list with
 * replacements gated on status effects, and reroll and pass settings. Rerolls have a base currency
 * cost, a list of cost increments and an optional magic find bonus gated on a status effect. Both
 * Try methods resolve a stored status effect id through an AssetLibrary on demand and report
 * failure through their return value.
 */
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PassiveUpgradeDraftData : BaseData
    {
        [SerializeField]
        private bool allowDuplicateDrafting = false;
        [SerializeField]
        private List<PassiveUpgradeDraftListData> choices = new();
        [SerializeField]
        private List<PassiveUpgradeDraftListData> choicesFirstColumn = new();
        [SerializeField]
        private List<ReplacementPassiveUpgradeDraftListData> choicesFirstColumnReplacements = new();
        [SerializeField]
        private bool allowReroll = false;
        [SerializeField]
        [ScriptableObjectToGuid("Magic Find Reroll Increase Required Status Effect Data", typeof(StatusEffectData))]
        private string magicFindRerollIncreaseRequiredStatusEffectDataId = string.Empty;
        [SerializeField]
        private int magicFindIncreaseOnReroll;
        [SerializeField]
        private PurchasableDataCurrencyCost baseRerollCurrencyCost = new PurchasableDataCurrencyCost();
        /// <summary>
        /// Only stored and exposed as a read-only list; how the increments combine with the base
        /// cost is left to the caller.
        /// </summary>
        [SerializeField]
        private List<int> costIncrementsPerReroll = new List<int>();
        [SerializeField]
        private bool allowPassAndHeal;
        [SerializeField]
        private int healOnPassAmount;

        public bool AllowDuplicateDrafting => allowDuplicateDrafting;
        public IReadOnlyList<PassiveUpgradeDraftListData> Choices => choices;
        public IReadOnlyList<PassiveUpgradeDraftListData> ChoicesFirstColumn => choicesFirstColumn;
        public IReadOnlyList<ReplacementPassiveUpgradeDraftListData> ChoicesFirstColumnReplacements => choicesFirstColumnReplacements;
        public bool AllowReroll => allowReroll;

        /// <summary>
        /// Succeeds only when the id is non-empty, the increase is above zero and the library
        /// resolves the id to a StatusEffectData; with an increase of 5 and a resolvable id it
        /// returns true, 5 and that effect, but an increase of 0 returns false, 0 and null even if
        /// the id resolves.
        /// </summary>
        public bool TryGetMagicFindIncreaseOnReroll(out int value, out StatusEffectData requiredStatusEffect, AssetLibrary assetLibrary)
        {
            bool found = false;
            value = 0;
            requiredStatusEffect = null;

            if (!string.IsNullOrEmpty(magicFindRerollIncreaseRequiredStatusEffectDataId) && magicFindIncreaseOnReroll > 0 && assetLibrary.TryGetData(magicFindRerollIncreaseRequiredStatusEffectDataId, out StatusEffectData data))
            {
                value = magicFindIncreaseOnReroll;
                requiredStatusEffect = data;
                found = true;
            }

            return found;
        }

        public PurchasableDataCurrencyCost BaseRerollCost => baseRerollCurrencyCost;
        public IReadOnlyList<int> CostIncrementsPerReroll => costIncrementsPerReroll;
        public bool AllowPassAndHeal => allowPassAndHeal;
        public int HealOnPassAmount => healOnPassAmount;
    }

    [System.Serializable]
    public sealed class ReplacementPassiveUpgradeDraftListData
    {
        [SerializeField]
        [ScriptableObjectToGuid("Required Status Effect", typeof(StatusEffectData))]
        [AssertNotNull]
        private string requiredStatusEffectDataId = string.Empty;
        [SerializeField]
        private List<PassiveUpgradeDraftListData> replacements = new();

        /// <summary>
        /// On failure value is an empty array rather than null, so callers can iterate it either
        /// way; on success it is the serialized replacements list itself, not a copy.
        /// </summary>
        public bool TryGetReplacement(out IReadOnlyList<PassiveUpgradeDraftListData> value, out StatusEffectData requiredStatusEffect, AssetLibrary assetLibrary)
        {
            bool found = false;
            value = System.Array.Empty<PassiveUpgradeDraftListData>();
            requiredStatusEffect = null;

            if (!string.IsNullOrEmpty(requiredStatusEffectDataId) && assetLibrary.TryGetData(requiredStatusEffectDataId, out StatusEffectData data))
            {
                value = replacements;
                requiredStatusEffect = data;
                found = true;
            }

            return found;
        }
    }
}
