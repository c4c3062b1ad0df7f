/*
 * Reroll settings for upgrade drafts: a switch, a base cost, cost increments per reroll and an
 * optional magic find bonus. The bonus is stored as a GUID string plus an amount, and it only
 * resolves to a status effect through a caller-supplied AssetLibrary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public sealed class AbilityUpgradeDraftData : BaseData
    {
        [SerializeField, ScriptableObjectToGuid("Magic Find Reroll Increase Required Status Effect Data", typeof(StatusEffectData))]
        private string magicFindRerollIncreaseRequiredStatusEffectDataId = String.Empty;

        [SerializeField] private PurchasableDataCurrencyCost baseRerollCurrencyCost = new PurchasableDataCurrencyCost();
        [SerializeField] bool allowReroll = false;
        [SerializeField] int magicFindIncreaseOnReroll = 0;
        [SerializeField] List<int> costIncrementsPerReroll = new List<int>();

        public bool AllowReroll => allowReroll;

        /// <summary>
        /// Returns true only when three conditions all hold: the GUID is non-empty, the increase is
        /// above zero, and the library resolves the GUID to StatusEffectData. Otherwise the outputs
        /// stay 0 and null. For example, with the GUID set and magicFindIncreaseOnReroll at 0, the
        /// result is false and the library is never queried, because &amp;&amp; short-circuits. The
        /// same short-circuit means assetLibrary is dereferenced only after the first two checks
        /// pass.
        /// </summary>
        public bool TryGetMagicFindIncreaseOnReroll(out int value, out StatusEffectData requiredStatusEffect, AssetLibrary assetLibrary)
        {
            bool result = false;
            value = 0;
            requiredStatusEffect = null;
            if (!string.IsNullOrEmpty(magicFindRerollIncreaseRequiredStatusEffectDataId) &&
                magicFindIncreaseOnReroll > 0 &&
                assetLibrary.TryGetData(magicFindRerollIncreaseRequiredStatusEffectDataId, out StatusEffectData statusEffectData))
            {
                value = magicFindIncreaseOnReroll;
                requiredStatusEffect = statusEffectData;
                result = true;
            }

            return result;
        }

        public PurchasableDataCurrencyCost BaseRerollCost => baseRerollCurrencyCost;
        public IReadOnlyList<int> CostIncrementsPerReroll => costIncrementsPerReroll;
    }
}
