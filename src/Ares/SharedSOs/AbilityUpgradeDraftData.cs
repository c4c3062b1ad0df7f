/*
 * Configures rerolls for an ability-upgrade draft: whether they are allowed, their base cost and
 * per-reroll increments, and an optional magic-find increase paired with a status effect that is
 * looked up by id.
 */
namespace LansaLix.Ares.SharedSOs;

using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

public sealed class AbilityUpgradeDraftData : BaseData
{
	[SerializeField]
	private bool allowReroll;

	[SerializeField]
	[ScriptableObjectToGuid("Magic Find Reroll Increase Required Status Effect Data", typeof(StatusEffectData))]
	private string magicFindRerollIncreaseRequiredStatusEffectDataId = string.Empty;

	[SerializeField]
	private int magicFindIncreaseOnReroll;

	[SerializeField]
	private PurchasableDataCurrencyCost baseRerollCurrencyCost = new PurchasableDataCurrencyCost();

	[SerializeField]
	private List<int> costIncrementsPerReroll = new List<int>();

	public bool AllowReroll => this.allowReroll;
	
	/// <summary>
	/// Reports the increase only when three conditions hold: the id is non-empty, the amount is
	/// above zero, and assetLibrary resolves the id to a StatusEffectData. For example, an amount
	/// of 0 returns false without any lookup. On false, value is 0 and requiredStatusEffect is
	/// null.
	/// </summary>
	public bool TryGetMagicFindIncreaseOnReroll(out int value, out StatusEffectData requiredStatusEffect, AssetLibrary assetLibrary)
	{
		var result = false;
		value = 0;
		requiredStatusEffect = null;

		if (!string.IsNullOrEmpty(this.magicFindRerollIncreaseRequiredStatusEffectDataId) && this.magicFindIncreaseOnReroll > 0 && assetLibrary.TryGetData(this.magicFindRerollIncreaseRequiredStatusEffectDataId, out StatusEffectData foundStatusEffect))
		{
			value = this.magicFindIncreaseOnReroll;
			requiredStatusEffect = foundStatusEffect;
			result = true;
		}

		return result;
	}
	
	public PurchasableDataCurrencyCost BaseRerollCost => this.baseRerollCurrencyCost;

	public IReadOnlyList<int> CostIncrementsPerReroll => this.costIncrementsPerReroll;
}
