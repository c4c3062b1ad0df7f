/*
 * Models an ability upgrade as a wrapper around one StatusEffectData. Its name key, description
 * key and both icon addresses are forwarded from that status effect, and each falls back to an
 * empty string when none is assigned. It also stores a rarity, an optional status effect required
 * to unlock it, and a duplicates flag. Every field has a setter routed through EditorOnlySetter.
 */
namespace LansaLix.Ares.SharedSOs;

using LansaLix.SharedDataLoader.UnityEngine;

public class AbilityUpgradeData : BaseData, INameable, IDescribeable, IRarity, IAssetAddressIcon, IAssetAddressIconLarge
{
	/// <summary>
	/// AssertNotNull marks the status effect as expected to be set, yet every forwarding getter
	/// below still checks it for null before use.
	/// </summary>
	[AssertNotNull]
	[SerializeField]
	private StatusEffectData statusEffect;

	[SerializeField]
	private RarityType rarity;

	[SerializeField]
	private StatusEffectData statusEffectRequiredToUnlock;
	
	[SerializeField]
	private bool allowDuplicates;

	public StatusEffectData StatusEffect
	{
		get => this.statusEffect;
		set => EditorOnlySetter.Set(ref this.statusEffect, value);
	}

	public RarityType Rarity
	{
		get => this.rarity;
		set => EditorOnlySetter.Set(ref this.rarity, value);
	}

	public StatusEffectData StatusEffectRequiredToUnlock
	{
		get => this.statusEffectRequiredToUnlock;
		set => EditorOnlySetter.Set(ref this.statusEffectRequiredToUnlock, value);
	}

	public bool AllowDuplicates
	{
		get => this.allowDuplicates;
		set => EditorOnlySetter.Set(ref this.allowDuplicates, value);
	}
	
	public string NameKey => this.statusEffect != null ? this.statusEffect.NameKey : string.Empty;

	public string DebugName => "AbilityUpgradeData-" + name + " ("  + this.NameKey + " " + Guid + ")";

	public string DescriptionKey => this.statusEffect != null ? this.statusEffect.DescriptionKey : string.Empty;

	public string AssetAddressIcon => this.statusEffect != null ? this.statusEffect.AssetAddressIcon : string.Empty;
	
	public string AssetAddressIconLarge => this.statusEffect != null ? this.statusEffect.AssetAddressIconLarge : string.Empty;
}
