using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.AddressableAssets;
using System;
using System.Collections;
using System.Collections.Generic;
using LansaLix;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{

    [LocTable("SoAbilityDataStringTable")]
    public sealed class AbilityData : BaseData, INameable, IDescribeable, IRarity, IAssetAddressIcon, IAssetAddressIconLarge
    {
        [SerializeField, Localize]
        private string abilityName = String.Empty;

        [SerializeField, Localize, Description]
        private string description = String.Empty;

        [SerializeField, Localize, Description, FormerlySerializedAs("flavorText")]
        private string upgradeText = String.Empty;

        [SerializeField, Localize]
        private string lockedText = String.Empty;

        [SerializeField] private AssetReferenceSprite assetAddressArt;
        [SerializeField] private AssetReferenceSprite assetAddressArtLarge;
        [SerializeField] private bool useVisualStateOverride;
        [SerializeField] private AbilityDataVisualStateOverride abilityDataVisualStateOverride;
        [SerializeField] private ComponentReferenceFxAbilityCast assetAbilityCastFX;

        [SerializeField] private List<ActionTagData> actionTags = new List<ActionTagData>();
        [Tooltip("List of AbilityData that this AbilityData can be ascended to")]
        [SerializeField] private List<AbilityData> ascensions = new List<AbilityData>();

        [SerializeField] private CharacterClassType characterClassType;
        [SerializeField] private List<AbilityUpgradeData> mainUpgrades = new List<AbilityUpgradeData>();
        [SerializeField] private List<AbilityUpgradeData> bonusUpgrades = new List<AbilityUpgradeData>();
        [SerializeField] private RarityType rarity;
        [Tooltip("Change to the ability's VFX and targeting that is applied when the specified status effect is active on the player")]
        [SerializeField] private AbilityMutationUpgrade mutationUpgrade;
        [SerializeField] private List<ResourceCost> resourceCosts = new List<ResourceCost>() { new ResourceCost(ResourceType.NONE) };
        [SerializeField] private bool movesToTarget;
        [SerializeField] private bool movesToTargetIgnoreCollision;
        [SerializeField] private bool doesNotTriggerMovement;
        [SerializeField] private int cooldownTurnCount;
        [SerializeField] private StatData cooldownReducingStat;
        [SerializeField] private bool startsCombatOnCooldown;
        [SerializeField] private StatData critChanceIncreasingStat;
        [SerializeField] private bool cannotCrit;
        [SerializeField] private TargetInfo targetInfo = new TargetInfo();
        [SerializeField] private StatusEffectEntryListData statusEffectEntries = new StatusEffectEntryListData();
        [SerializeField] private AbilityAnimationType animationType = AbilityAnimationType.MeleeAttack;
        [SerializeField] private string customAnimationTypeTag = String.Empty;
        [SerializeField] private string customIntentAnimationTag = String.Empty;
        [SerializeField] private GenericSerializedListData<ActionDataWrapper> actionDataWrappers = new GenericSerializedListData<ActionDataWrapper>();

        [Tooltip("When true, the ability can only be played if the target position is valid (on navmesh and not intersecting with collision)")]
        [SerializeField] private bool checkTargetPositionValidity = false;

        [SerializeField] private List<AbilityAdditionalHelperDataWrapper> helperDatas = new List<AbilityAdditionalHelperDataWrapper>();

        [SerializeField] private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        [SerializeField] private FilteredPlayerRecordUpdateList playerRecordUpdates = new FilteredPlayerRecordUpdateList();

        [SerializeField] private List<StatusDamageBonus> statusDamageBonuses = new List<StatusDamageBonus>();

        [SerializeField, ScriptableObjectToGuid("Optional Status Effect Numeral Reference", typeof(StatusEffectData))]
        private string optionalStatusEffectNumeralReferenceGuid = String.Empty;


        public string NameKey => abilityName;
        public string DebugName => $"{nameof(AbilityData)}-{name} ({NameKey} {Guid})";
        public string DescriptionKey => description;
        public string UpgradeText => upgradeText;

        public string LockedText
        {
            get => lockedText;
            set => EditorOnlySetter.Set(ref lockedText, value);
        }

        public IReadOnlyList<ActionTagData> GetActionTags() => actionTags;
        public string AssetAddressIcon => assetAddressArt?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIconLarge => assetAddressArtLarge?.RuntimeKey as string ?? string.Empty;
        public bool UseVisualStateOverride=> useVisualStateOverride;
        public AbilityDataVisualStateOverride AbilityDataVisualStateOverride=> abilityDataVisualStateOverride;
        public string AssetAddressCastFx => assetAbilityCastFX?.AssetGUID ?? string.Empty;
        public bool HasVisualEffects => !string.IsNullOrEmpty(AssetAddressCastFx);
        public RarityType Rarity => rarity;
        public IReadOnlyList<AbilityData> Ascensions => ascensions;
        public IReadOnlyList<AbilityUpgradeData> MainUpgrades => mainUpgrades;
        public IReadOnlyList<AbilityUpgradeData> BonusUpgrades => bonusUpgrades;
        public bool TryGetMutationUpgrade(out AbilityMutationUpgrade value)
        {
            value = this.mutationUpgrade;
            return value != null;
        }
        public CharacterClassType CharacterClassType => characterClassType;
        public bool MovesToTarget => movesToTarget;
        public bool MovesToTargetIgnoreCollision => movesToTargetIgnoreCollision;
        public bool DoesNotTriggerMovement => doesNotTriggerMovement;
        public int CooldownTurnCount => cooldownTurnCount;
        public bool StartsCombatOnCooldown => startsCombatOnCooldown;
        public bool CannotCrit => cannotCrit;
        public IEnumerable<ResourceCost> GetResourceCosts() => resourceCosts;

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

        public AbilityAnimationType GetAnimationType() => animationType;
        public string GetCustomAnimationTypeTag() => customAnimationTypeTag;

        //*******************************************************************************
        // GetUnadjustedCostForResource
        //*******************************************************************************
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

        //*******************************************************************************
        // TryGetAnimationTypeTag
        //*******************************************************************************
        public bool TryGetAnimationTypeTag(out AbilityAnimationTypeTag value)
        {
            var animationType = GetAnimationType();
            var customAnimationTypeTag = GetCustomAnimationTypeTag();
            bool result = (int)animationType != (int)AbilityAnimationType.None && (animationType != AbilityAnimationType.Custom || !string.IsNullOrEmpty(customAnimationTypeTag));
            value = new AbilityAnimationTypeTag(animationType, customAnimationTypeTag ?? string.Empty);
            return result;
        }

        //*******************************************************************************
        // TryGetCustomIntentAnimationTag
        //*******************************************************************************
        public bool TryGetCustomIntentAnimationTag(out string value)
        {
            bool result = !string.IsNullOrEmpty(customIntentAnimationTag);
            value = customIntentAnimationTag;
            return result;
        }

        //*******************************************************************************
        // GetTargetInfo
        //*******************************************************************************
        public TargetInfo.IReadonly GetTargetInfo() => targetInfo;


        //*******************************************************************************
        // GetStatusEffectEntries
        //*******************************************************************************
        public StatusEffectEntryListData GetStatusEffectEntries() => statusEffectEntries;

        //*******************************************************************************
        // GetCheckTargetPositionValidity
        //*******************************************************************************
        public bool GetCheckTargetPositionValidity() => checkTargetPositionValidity;

        //*******************************************************************************
        // GetActionDataWrappers
        //*******************************************************************************
        public IReadOnlyList<ActionDataWrapper> GetActionDataWrappers() => actionDataWrappers.Entries;


        public IReadOnlyList<AbilityAdditionalHelperDataWrapper> GetHelperDatas() => helperDatas;
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;
        public FilteredPlayerRecordUpdateList PlayerRecordUpdates => playerRecordUpdates;

        //*******************************************************************************
        // SetRequiredPlayerRecordConditions (editor only)
        //*******************************************************************************
        public void SetRequiredPlayerRecordConditionsEditorOnly(List<PlayerRecordCondition> conditions)
        {
#if UNITY_EDITOR
            this.requiredPlayerRecordConditions = conditions;
#endif
        }

        public IReadOnlyList<StatusDamageBonus> StatusDamageBonuses => statusDamageBonuses;

        public string OptionalStatusEffectNumeralReferenceGuid => optionalStatusEffectNumeralReferenceGuid;
    }
}
