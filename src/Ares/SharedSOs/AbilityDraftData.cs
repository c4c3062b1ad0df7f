/*
 * Describes an ability draft: whether rerolls are allowed, the base reroll price, a list of
 * per-reroll cost increments, and the choices offered. Each choice names an ability list, a
 * rarity, candidate slot numbers and a filter type. Both classes only expose their serialized
 * fields; rolling and pricing are left to callers.
 */
namespace LansaLix.Ares.SharedSOs;

using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

public sealed class AbilityDraftData : BaseData
{
	[SerializeField]
	private bool allowReroll;

	[SerializeField]
	private PurchasableDataCurrencyCost baseRerollCurrencyCost = new PurchasableDataCurrencyCost();

	[SerializeField]
	private List<int> costIncrementsPerReroll = new List<int>();

	[SerializeField]
	private List<AbilityDraftChoice> choices = new List<AbilityDraftChoice>();

	public bool AllowReroll => this.allowReroll;

	public PurchasableDataCurrencyCost BaseRerollCost => this.baseRerollCurrencyCost;

	public IReadOnlyList<int> CostIncrementsPerReroll => this.costIncrementsPerReroll;

	public IReadOnlyList<AbilityDraftChoice> Choices => this.choices;
}

	/// <summary>
	/// Plain serializable class stored inline in AbilityDraftData's choices list, not an asset of
	/// its own.
	/// </summary>
	[System.Serializable]
	public class AbilityDraftChoice
	{
		[SerializeField]
		private AbilityListData abilityList;

		[SerializeField]
		private RarityType rarity;

		[SerializeField]
		private List<int> slotChoices = new List<int>();
		
		[SerializeField]
		private AbilityDraftFilterType abilityDraftFilter;

		public AbilityListData AbilityList => this.abilityList;

		public RarityType Rarity => this.rarity;

		public IReadOnlyList<int> SlotChoices => this.slotChoices;

		public AbilityDraftFilterType AbilityDraftFilter => this.abilityDraftFilter;
	}
