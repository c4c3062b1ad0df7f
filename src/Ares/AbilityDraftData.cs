/*
 * Serialized settings for ability drafting. AbilityDraftData holds the reroll switch, a base
 * reroll cost, a list of per-reroll cost increments and the draft choices. Each AbilityDraftChoice
 * pairs a list of slot indices with an AbilityListData pool, a rarity and a filter type.
 * AbilityListData is a plain list of abilities. Every list is exposed only through a read-only
 * view, so callers can read entries but cannot add or remove them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public sealed class AbilityDraftData : BaseData
    {
        [SerializeField] private PurchasableDataCurrencyCost baseRerollCurrencyCost = new PurchasableDataCurrencyCost();
        [SerializeField] bool allowReroll = false;
        /// <summary>
        /// Each entry is a raw int. How an entry combines with the base cost is left to the code
        /// that reads it.
        /// </summary>
        [SerializeField] List<int> costIncrementsPerReroll = new List<int>();
        [SerializeField] List<AbilityDraftChoice> choices = new List<AbilityDraftChoice>();
        
        public bool AllowReroll => allowReroll;
        public PurchasableDataCurrencyCost BaseRerollCost => baseRerollCurrencyCost;
        public IReadOnlyList<int> CostIncrementsPerReroll => costIncrementsPerReroll;
        public IReadOnlyList<AbilityDraftChoice> Choices => choices;
    }

    [Serializable]
    public class AbilityDraftChoice
    {
        /// <summary>
        /// Several slot indices can share one choice, so a single pool, rarity and filter can serve
        /// more than one draft slot.
        /// </summary>
        [SerializeField] private List<int> slotChoices = new List<int>();
        [SerializeField] private AbilityListData abilityList;
        [SerializeField] private RarityType rarity;
        [SerializeField] private AbilityDraftFilterType abilityDraftFilter;
        
        public AbilityListData AbilityList => abilityList;
        public RarityType Rarity => rarity;
        public IReadOnlyList<int> SlotChoices => slotChoices;
        public AbilityDraftFilterType AbilityDraftFilter => abilityDraftFilter;
    }

    public class AbilityListData : BaseData
    {
        [SerializeField] private List<AbilityData> abilities = new List<AbilityData>();
        
        public IReadOnlyList<AbilityData> Abilities => abilities;
    }
}
