/*
 * Holds the serialized settings of one ability and exposes them read-only to the rest of the game.
 * It covers text keys, art and FX addresses, upgrade and ascension lists, resource costs, cooldown
 * and crit settings, targeting, status effects, animation choice, action wrappers and
 * player-record conditions. Most getters hand back the stored list or object itself through a
 * read-only interface, not a copy. The Try-methods report whether an optional setting is present,
 * so callers can branch on a bool instead of checking for null or empty.
 */
namespace LansaLix.Ares.SharedSOs;

using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

[LocTableAttribute("SoAbilityDataStringTable")]
public sealed class AbilityData : BaseData, INameable, IDescribeable, IRarity, IAssetAddressIcon, IAssetAddressIconLarge
{
	[SerializeField]
	[Localize(false)]
	private string abilityName = String.Empty;

	[SerializeField]
	[Localize(false)]
	[Description]
	private string description = String.Empty;

	/// <summary>
	/// FormerlySerializedAs makes values saved under the field name flavorText load into
	/// upgradeText, so renaming the field does not lose existing asset data.
	/// </summary>
	[SerializeField]
	[Localize(false)]
	[FormerlySerializedAs("flavorText")]
	[Description]
	private string upgradeText = String.Empty;

	[SerializeField]
	[Localize(false)]
	private string lockedText = String.Empty;

	[SerializeField]
	private List<ActionTagData> actionTags = new List<ActionTagData>();

	[SerializeField]
	[Tooltip("List of AbilityData that this AbilityData can be ascended to")]
	private List<AbilityData> ascensions = new List<AbilityData>();

	[SerializeField]
	private AssetReferenceSprite assetAddressArt;

	[SerializeField]
	private AssetReferenceSprite assetAddressArtLarge;
	
	[SerializeField]
	private bool useVisualStateOverride;

	[SerializeField]
	private AbilityDataVisualStateOverride abilityDataVisualStateOverride;

	[SerializeField]
	private ComponentReferenceFxAbilityCast assetAbilityCastFX;

	[SerializeField]
	private List<AbilityUpgradeData> mainUpgrades = new List<AbilityUpgradeData>();

	[SerializeField]
	private List<AbilityUpgradeData> bonusUpgrades = new List<AbilityUpgradeData>();

	[SerializeField]
	private List<ResourceCost> resourceCosts = new List<ResourceCost> { new ResourceCost(ResourceType.NONE) };

	[SerializeField]
	private CharacterClassType characterClassType;

	[SerializeField]
	private RarityType rarity;

	[SerializeField]
	[Tooltip("Change to the ability's VFX and targeting that is applied when the specified status effect is active on the player")]
	private AbilityMutationUpgrade mutationUpgrade;

	[SerializeField]
	private bool movesToTarget;

	[SerializeField]
	private bool movesToTargetIgnoreCollision;

	[SerializeField]
	private bool doesNotTriggerMovement;

	[SerializeField]
	private int cooldownTurnCount;

	[SerializeField]
	private StatData cooldownReducingStat;

	[SerializeField]
	private bool startsCombatOnCooldown;

	[SerializeField]
	private StatData critChanceIncreasingStat;

	[SerializeField]
	private bool cannotCrit;

	[SerializeField]
	private TargetInfo targetInfo = new TargetInfo();

	[SerializeField]
	private StatusEffectEntryListData statusEffectEntries = new StatusEffectEntryListData();

	[SerializeField]
	private AbilityAnimationType animationType = AbilityAnimationType.MeleeAttack;

	[SerializeField]
	private string customAnimationTypeTag = String.Empty;

	[SerializeField]
	private string customIntentAnimationTag = String.Empty;

	[SerializeField]
	private GenericSerializedListData<ActionDataWrapper> actionDataWrappers = new GenericSerializedListData<ActionDataWrapper>();

	[SerializeField]
	[Tooltip("When true, the ability can only be played if the target position is valid (on navmesh and not intersecting with collision)")]
	private bool checkTargetPositionValidity;

	[SerializeField]
	private List<AbilityAdditionalHelperDataWrapper> helperDatas = new List<AbilityAdditionalHelperDataWrapper>();

	[SerializeField]
	private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

	[SerializeField]
	private FilteredPlayerRecordUpdateList playerRecordUpdates = new FilteredPlayerRecordUpdateList();

	[SerializeField]
	private List<StatusDamageBonus> statusDamageBonuses = new List<StatusDamageBonus>();

	/// <summary>
	/// Holds a StatusEffectData as a string id chosen through ScriptableObjectToGuid, not as an
	/// object reference; it stays empty when nothing is picked and the getter returns it unchanged.
	/// </summary>
	[SerializeField]
	[ScriptableObjectToGuid("Optional Status Effect Numeral Reference", typeof(StatusEffectData))]
	private string optionalStatusEffectNumeralReferenceGuid = String.Empty;

	public string NameKey => this.abilityName;

	/// <summary>
	/// Joins the asset name, the name key and the Guid, giving text shaped like "AbilityData-N (K
	/// G)" for logs.
	/// </summary>
	public string DebugName => "AbilityData-" + name + " ("  + this.NameKey + " " + Guid + ")";

	public string DescriptionKey => this.description;

	public string UpgradeText => this.upgradeText;

	/// <summary>
	/// The only property of this class with a setter; the write goes through EditorOnlySetter.Set
	/// rather than assigning the field directly.
	/// </summary>
	public string LockedText
	{
		get => this.lockedText;
		set => EditorOnlySetter.Set(ref this.lockedText, value);
	}

	public IReadOnlyList<ActionTagData> GetActionTags()
	{
		return this.actionTags;
	}

	/// <summary>
	/// Returns the sprite reference's RuntimeKey only when that key is a string; a missing
	/// reference and a non-string key both give an empty string. The large icon below follows the
	/// same rule.
	/// </summary>
	public string AssetAddressIcon => this.assetAddressArt != null ? this.assetAddressArt.RuntimeKey as string ?? string.Empty : string.Empty;

	public string AssetAddressIconLarge => this.assetAddressArtLarge != null ? this.assetAddressArtLarge.RuntimeKey as string ?? string.Empty : string.Empty;

	public bool UseVisualStateOverride => this.useVisualStateOverride;

	public AbilityDataVisualStateOverride AbilityDataVisualStateOverride => this.abilityDataVisualStateOverride;

	/// <summary>
	/// Taken from the cast FX reference's AssetGUID, or empty when no reference is set.
	/// HasVisualEffects is derived from this, so a reference with an empty GUID counts as having no
	/// effects.
	/// </summary>
	public string AssetAddressCastFx => this.assetAbilityCastFX?.AssetGUID ?? string.Empty;

	public bool HasVisualEffects => !string.IsNullOrEmpty(this.AssetAddressCastFx);

	public RarityType Rarity => this.rarity;

	public IReadOnlyList<AbilityData> Ascensions => this.ascensions;

	public IReadOnlyList<AbilityUpgradeData> MainUpgrades => this.mainUpgrades;

	public IReadOnlyList<AbilityUpgradeData> BonusUpgrades => this.bonusUpgrades;

	/// <summary>
	/// True only when a mutation upgrade is assigned; value is written either way, so on false it
	/// holds null.
	/// </summary>
	public bool TryGetMutationUpgrade(out AbilityMutationUpgrade value)
	{
		bool result = this.mutationUpgrade != null;
		value = mutationUpgrade;
		return result;
	}

	public CharacterClassType CharacterClassType => this.characterClassType;

	public bool MovesToTarget => this.movesToTarget;

	public bool MovesToTargetIgnoreCollision => this.movesToTargetIgnoreCollision;

	public bool DoesNotTriggerMovement => this.doesNotTriggerMovement;

	public int CooldownTurnCount => this.cooldownTurnCount;

	public bool StartsCombatOnCooldown => this.startsCombatOnCooldown;

	public bool CannotCrit => this.cannotCrit;

	public IEnumerable<ResourceCost> GetResourceCosts()
	{
		return this.resourceCosts;
	}

	/// <summary>
	/// As with the crit stat below, value is assigned before the test, so a false result always
	/// comes with value set to null.
	/// </summary>
	public bool TryGetCooldownReducingStat(out StatData value)
	{
		value = this.cooldownReducingStat;
		return value != null;
	}

	public bool TryGetCritChanceIncreasingStat(out StatData value)
	{
		value = this.critChanceIncreasingStat;
		return value != null;
	}

	public AbilityAnimationType GetAnimationType()
	{
		return this.animationType;
	}

	public string GetCustomAnimationTypeTag()
	{
		return this.customAnimationTypeTag;
	}

	/// <summary>
	/// Scans the costs in order and returns the Amount of the first entry whose type matches, so a
	/// later duplicate of the same type is never read. For a type with no entry the result is 0,
	/// which callers cannot tell apart from an explicit zero cost.
	/// </summary>
	public int GetUnadjustedCostForResource(ResourceType resourceType)
	{
		foreach (ResourceCost resourceCost in GetResourceCosts())
		{
			if (resourceCost.ResourceType == resourceType)
			{
				return resourceCost.Amount;
			}
		}

		return 0;
	}

	/// <summary>
	/// Succeeds for any animation type except NONE, and for Custom only when a custom tag is set;
	/// for example, Custom with an empty tag returns false. The tag struct is built regardless,
	/// with a null custom tag replaced by an empty string.
	/// </summary>
	public bool TryGetAnimationTypeTag(out AbilityAnimationTypeTag value)
	{
		bool result = this.animationType != AbilityAnimationType.NONE && (this.animationType != AbilityAnimationType.Custom || !string.IsNullOrEmpty(this.customAnimationTypeTag));
		value = new AbilityAnimationTypeTag(this.animationType, this.customAnimationTypeTag ?? string.Empty);
		return result;
	}

	/// <summary>
	/// True only for a non-empty intent tag; on false, value still carries the raw field, which may
	/// be empty or null.
	/// </summary>
	public bool TryGetCustomIntentAnimationTag(out string value)
	{
		bool flag = !string.IsNullOrEmpty(this.customIntentAnimationTag);
		value = this.customIntentAnimationTag;
		return flag;
	}

	/// <summary>
	/// Returns the shared TargetInfo instance typed as its IReadonly interface, so callers see only
	/// that interface's members.
	/// </summary>
	public TargetInfo.IReadonly GetTargetInfo()
	{
		return this.targetInfo;
	}

	public StatusEffectEntryListData GetStatusEffectEntries()
	{
		return this.statusEffectEntries;
	}

	public bool GetCheckTargetPositionValidity()
	{
		return this.checkTargetPositionValidity;
	}

	/// <summary>
	/// Hands out the wrapper container's Entries list instead of the GenericSerializedListData
	/// object itself.
	/// </summary>
	public IReadOnlyList<ActionDataWrapper> GetActionDataWrappers()
	{
		return this.actionDataWrappers.Entries;
	}

	public IReadOnlyList<AbilityAdditionalHelperDataWrapper> GetHelperDatas()
	{
		return this.helperDatas;
	}
	
	public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => this.requiredPlayerRecordConditions;

	public FilteredPlayerRecordUpdateList PlayerRecordUpdates => this.playerRecordUpdates;
	
	public void SetRequiredPlayerRecordConditionsEditorOnly(List<PlayerRecordCondition> conditions)
	{
	}
	
	public IReadOnlyList<StatusDamageBonus> StatusDamageBonuses => this.statusDamageBonuses;
	
	public string OptionalStatusEffectNumeralReferenceGuid => this.optionalStatusEffectNumeralReferenceGuid;
}
