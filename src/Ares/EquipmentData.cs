/*
 * Defines one equipment item as serialized inspector data: localized texts, rarity, drop and sell
 * rules, consumable behavior, visual asset references, fixed stat and status effect entries,
 * attribute pools and a color set. Its many interfaces are met by thin properties and getters over
 * those fields, so most members read a field directly. A few values are derived instead:
 * sellability from the quest flag, droppability from cannotDrop, the cosmetic slot from the
 * equipment type, and asset addresses from Addressables references with empty-string or icon
 * fallbacks. Action tags can also be enumerated together with those of linked vestige sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [LocTable("SoEquipmentDataStringTable")]
    public sealed class EquipmentData : BaseData, IItemable, INameable, IDescribeable, IFlavorText, IRarity, IGuid, IAssetAddressIcon, IAssetAddress, IAssetAddressIconLarge, ILootable, IEquipmentAttributes, ISellable, IEquipmentVisual
    {
        [SerializeField]
        [Localize]
        [Description]
        private string description = string.Empty;
        [SerializeField, Localize]
        [Description]
        private string flavorText = string.Empty;

        #region Locks

        [SerializeField, Localize]
        private string lockedText = string.Empty;

        #endregion

        [SerializeField]
        private bool cannotDrop = false;
        [SerializeField]
        private RarityType rarity = RarityType.COMMON;

        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();
        /// <summary>
        /// Builds a new list on every read by unwrapping each CharacterClassTypeWrapper in order,
        /// so callers get a copy that cannot change the serialized filter; an empty filter yields
        /// an empty list, and each read allocates.
        /// </summary>
        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            get
            {
                List<CharacterClassType> characterClassTypes = new List<CharacterClassType>();
                foreach (CharacterClassTypeWrapper characterClassTypeWrapper in characterClassFilter)
                    characterClassTypes.Add(characterClassTypeWrapper.characterClassType);

                return characterClassTypes;
            }
        }

        [SerializeField]
        private EquipmentType equipmentType;
        /// <summary>
        /// Its display attribute ties it to HAIR equipment, and the Range attribute limits
        /// inspector input to 1 or 2.
        /// </summary>
        [SerializeField, DisplayIfTrue("equipmentType", EquipmentType.HAIR), Range(1, 2)]
        private int numHairColors = 1;

        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;

        [SerializeField]
        private List<PlayerRecordCondition> legacyRequiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> LegacyRequiredPlayerRecordConditions => legacyRequiredPlayerRecordConditions;

        [SerializeField]
        private PlayerRecordVariableData masteryPlayerRecord;
        public PlayerRecordVariableData MasteryPlayerRecord { get => masteryPlayerRecord; set => EditorOnlySetter.Set(ref masteryPlayerRecord, value); }

        /// <summary>
        /// The minimum and maximum challenge rating drop filters are plain integers with no check
        /// on their order.
        /// </summary>
        [SerializeField]
        private int minChallengeRatingDropFilter;

        [SerializeField]
        private int maxChallengeRatingDropFilter;
        public int MinChallengeRatingDropFilter => minChallengeRatingDropFilter;
        public int MaxChallengeRatingDropFilter => maxChallengeRatingDropFilter;

        [SerializeField]
        private bool isQuestItem = false;

        #region SELLABLE
        /// <summary>
        /// Derived solely from the quest flag: a quest item is never sellable, and every other
        /// piece is.
        /// </summary>
        public bool IsSellable => !isQuestItem;

        [SerializeField]
        private List<CurrencyMultiplier> sellValueMultipliers = new List<CurrencyMultiplier>() { CurrencyMultiplier.Default };
        public IReadOnlyList<CurrencyMultiplier> SellValueMultipliers => sellValueMultipliers;

        #endregion

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the old field name load into this list
        /// instead of losing that data.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("setBonusDatas")]
        private List<VestigeSetData> vestigeSetDatas = new List<VestigeSetData>();

        #region Consumeable
        [SerializeField]
        private bool canConsume = false;
        [SerializeField, DisplayIfTrue("canConsume")]
        private bool isCombatOnlyConsumable = false;

        [SerializeField]
        [UnityEngine.Header("Audio")]
        private FMODUnity.EventReference consumeSfx;

        [DisplayIfTrue("canConsume")]
        [SerializeField]
        private List<ActionTagData> actionTagsForOnConsume = new List<ActionTagData>();
        [DisplayIfTrue("canConsume")]
        [SerializeField]
        private TargetInfo actionTargetInfoOnConsume = new TargetInfo();
        [DisplayIfTrue("canConsume")]
        [SerializeField]
        private GenericSerializedListData<ActionDataWrapper> actionDataWrappersOnConsume = new GenericSerializedListData<ActionDataWrapper>();
        [DisplayIfTrue("canConsume")]
        [SerializeField]
        private GenericSerializedListData<PlayerRecordVariableData> playerRecordsToUpdateOnConsume = new GenericSerializedListData<PlayerRecordVariableData>();

        [SerializeField]
        [UnityEngine.Header("Visuals")]
        private AssetReference assetAddressWearable;
        [SerializeField]
        private AssetReference assetAddressLoot;
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;
        [SerializeField]
        private AssetReferenceSprite assetAddressIconLarge;

        [SerializeField]
        private List<HelperData> additionalHelperDatas = new List<HelperData>();

        /// <summary>
        /// Holds a GUID string rather than a direct reference, picked through the attribute against
        /// StatusEffectData, and stays an empty string when nothing is set.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Optional Status Effect Numeral Reference", typeof(StatusEffectData))]
        private string optionalStatusEffectNumeralReferenceGuid = string.Empty;
        #endregion

        [SerializeField]
        [UnityEngine.Header("Fixed Attributes")]
        [FormerlySerializedAs("fixedAttributes")]
        private StatEntryListData statEntries = new StatEntryListData();

        [SerializeField]
        private StatusEffectEntryListData statusEffectEntries = new StatusEffectEntryListData();

        [SerializeField,
            UnityEngine.Header("Player Records")]
        private GenericSerializedListData<PlayerRecordVariableData> playerRecordsToUpdateOnPickup = new GenericSerializedListData<PlayerRecordVariableData>();
        [SerializeField]
        private GenericSerializedListData<PlayerRecordVariableData> playerRecordsToUpdateOnDrop = new GenericSerializedListData<PlayerRecordVariableData>();

        #region EquipAttributes

        [SerializeField]
        [UnityEngine.Header("Power Attributes\n  Attack, Defense, etc; number picked relates to rarity")]
        private AttributeEntryListReference powerAttributes;

        [SerializeField]
        [UnityEngine.Header("Utility Attributes\n  Auto-loot range, Movement speed, etc; number picked relates to rarity")]
        private AttributeEntryListReference utilityAttributes;

        [SerializeField]
        [UnityEngine.Header("Color Set")]
        private EquipmentColorSetData colorSet;
        #endregion


        #region INameable
        [SerializeField, Localize]
        private string equipmentName = string.Empty;
        /// <summary>
        /// NameKey, DescriptionKey and FlavorTextKey return the raw serialized strings marked for
        /// localization; no lookup happens here.
        /// </summary>
        public string NameKey => equipmentName;
        #endregion

        /// <summary>
        /// Combines the type name, the Unity object name, the name key and the Guid into one
        /// identifying string.
        /// </summary>
        public string DebugName => $"{nameof(EquipmentData)}-{name} ({NameKey} {Guid})";

        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;
        public string LockedText { get => lockedText; set => EditorOnlySetter.Set(ref lockedText, value); }

        public IReadOnlyList<ActionTagData> ActionTags => actionTags;

        /// <summary>
        /// Lazy iterator that yields this item's own action tags first, then each linked vestige
        /// set's tag, skipping sets whose tag is null; duplicates are not removed, so own tags A
        /// and B plus sets carrying C and null produce A, B, C.
        /// </summary>
        public IEnumerable<ActionTagData> GetActionTagsIncludingSetBonus()
        {
            foreach (ActionTagData actionTag in actionTags)
            {
                yield return actionTag;
            }
            foreach (VestigeSetData vestigeSetData in vestigeSetDatas)
            {
                if (vestigeSetData.VestigeSetActionTag != null)
                    yield return vestigeSetData.VestigeSetActionTag;
            }
        }

        /// <summary>
        /// Inverts the serialized cannotDrop flag, so its default of false means the item can drop.
        /// </summary>
        public bool CanDrop => !cannotDrop;

        public RarityType Rarity => rarity;

        public bool IsStackable => false;
        /// <summary>
        /// Equipment never stacks; the stack size still comes from GetMaxStackSizeDefault, reached
        /// through an IItemable cast.
        /// </summary>
        public int MaxStackSize => (this as IItemable).GetMaxStackSizeDefault();

        public EquipmentType EquipmentType => equipmentType;
        /// <summary>
        /// Computed from equipmentType on each read through EquipmentTypeHelper, so it follows any
        /// change to the type.
        /// </summary>
        public CosmeticSlotType CosmeticSlotType => EquipmentTypeHelper.GetCosmeticSlotType(equipmentType);

        public bool ShouldUseInventoryOverflow => false;
        public EntityType EntityType => EntityType.Equipment;

        public FMODUnity.EventReference ConsumeSfx => consumeSfx;

        public bool CanConsume => canConsume;
        public bool IsCombatOnlyConsumable => isCombatOnlyConsumable;
        public IReadOnlyList<ActionTagData> ActionTagsForOnConsume => actionTagsForOnConsume;
        public TargetInfo ActionTargetInfoOnConsume => actionTargetInfoOnConsume;
        /// <summary>
        /// The consume, pickup and drop record lists expose the Entries of their
        /// GenericSerializedListData wrappers.
        /// </summary>
        public IReadOnlyList<ActionDataWrapper> ActionDataWrappersOnConsume => actionDataWrappersOnConsume.Entries;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnConsume => playerRecordsToUpdateOnConsume.Entries;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnPickup => playerRecordsToUpdateOnPickup.Entries;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnDrop => playerRecordsToUpdateOnDrop.Entries;

        public IReadOnlyList<HelperData> AdditionalHelperDatas => additionalHelperDatas;
        public string OptionalStatusEffectNumeralReferenceGuid => optionalStatusEffectNumeralReferenceGuid;

        /// <summary>
        /// Wearable and loot addresses use the reference's AssetGUID and fall back to an empty
        /// string when the reference or its GUID is null.
        /// </summary>
        public string AssetAddress => (assetAddressWearable?.AssetGUID) ?? string.Empty;
        public string AssetAddressLoot => (assetAddressLoot?.AssetGUID) ?? string.Empty;
        /// <summary>
        /// Icon addresses use RuntimeKey instead, giving an empty string when the reference is null
        /// or its key is not a string; the large icon falls back to AssetAddressIcon in those same
        /// two cases.
        /// </summary>
        public string AssetAddressIcon => ((assetAddressIcon) as AssetReference)?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIconLarge => ((assetAddressIconLarge) as AssetReference)?.RuntimeKey as string ?? AssetAddressIcon;
        public int NumHairColors => numHairColors;

        public void SetRequiredPlayerRecordConditionsEditorOnly(List<PlayerRecordCondition> conditions)
        {
            // Do nothing, editor only, here for build existing resources
        }
        public void ClearLegacyRequiredPlayerRecordConditionsEditorOnly()
        {
            // Do nothing, editor only, here for build existing resources
        }

        /// <summary>
        /// Returns true unconditionally, since every piece here carries an equipmentType.
        /// </summary>
        public bool HasEquipmentType()
        {
            return true;
        }

        /// <summary>
        /// Both counts come straight from the list wrappers, matching the lists that the stat and
        /// status effect getters below return.
        /// </summary>
        public int GetNumFixedStatEntries()
        {
            return statEntries.StatEntries.Count;
        }
        public int GetNumFixedStatusEffectEntries()
        {
            return statusEffectEntries.StatusEffectEntries.Count;
        }

        public IReadOnlyList<StatEntryData> GetEquipmentAttributeStatEntries()
        {
            return statEntries.StatEntries;
        }

        /// <summary>
        /// Returns the serialized list itself behind IReadOnlyList, unlike CharacterClassFilter,
        /// which copies.
        /// </summary>
        public IReadOnlyList<VestigeSetData> GetVestigeSetDatas()
        {
            return vestigeSetDatas;
        }

        public IReadOnlyList<StatusEffectEntryData> GetEquipmentAttributeStatusEffectEntries()
        {
            return statusEffectEntries.StatusEffectEntries;
        }

        /// <summary>
        /// The power and utility attribute pools and the color set are returned as stored, with no
        /// lookup.
        /// </summary>
        public AttributeEntryListReference GetPowerAttributes()
        {
            return powerAttributes;
        }

        public AttributeEntryListReference GetUtilityAttributes()
        {
            return utilityAttributes;
        }

        public EquipmentColorSetData GetColorSet()
        {
            return colorSet;
        }
    }
}
