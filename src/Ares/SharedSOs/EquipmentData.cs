/*
 * Defines one piece of equipment as serialized data and exposes it through many small interfaces
 * covering naming, rarity, loot, selling, attributes, visuals and consumption. Most members return
 * a field as stored. A few derive their value: the drop and sell flags invert stored booleans,
 * asset addresses turn references into strings with fallbacks, the class filter unwraps wrappers
 * into a new list, and action tags can be enumerated together with those contributed by vestige
 * sets. EquipmentColorSetData holds four colors and lets each be overwritten channel by channel.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [LocTable("SoEquipmentDataStringTable")]
    public sealed class EquipmentData : BaseData, IItemable, INameable, IDescribeable, IFlavorText, IRarity, IGuid,
        IAssetAddressIcon, IAssetAddress, IAssetAddressIconLarge, ILootable, IEquipmentAttributes, ISellable, IEquipmentVisual
    {
        public string NameKey => equipmentName;
        /// <summary>
        /// Joins the object's name, NameKey and Guid into one string of the form EquipmentData-name
        /// (NameKey Guid).
        /// </summary>
        public string DebugName => $"{nameof(EquipmentData)}-{name} ({NameKey} {Guid})";

        [SerializeField, Localize()]
        private string equipmentName = string.Empty;
        [SerializeField, Localize(), Description] private string description = string.Empty;
        [SerializeField, Description, Localize()] private string flavorText = string.Empty;
        [SerializeField, Localize()] private string lockedText = string.Empty;
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;

        public string LockedText
        {
            get => lockedText;
            set => EditorOnlySetter.Set(ref lockedText, value);
        }

        public IReadOnlyList<ActionTagData> ActionTags => actionTags;

        /// <summary>
        /// Yields the item's own action tags first, then the action tag of each vestige set,
        /// skipping sets whose tag is null. Nothing runs until the result is enumerated, and every
        /// enumeration walks both lists again. For example, tags [A, B] and two sets whose tags are
        /// C and null yield A, B, C.
        /// </summary>
        public IEnumerable<ActionTagData> GetActionTagsIncludingSetBonus()
        {
            foreach (ActionTagData tag in actionTags)
            {
                yield return tag;
            }

            foreach (VestigeSetData vestigeSetData in vestigeSetDatas)
            {
                if (vestigeSetData.VestigeSetActionTag != null)
                {
                    yield return vestigeSetData.VestigeSetActionTag;
                }
            }
        }

        /// <summary>
        /// A new asset has false here, so it can drop until this is ticked; CanDrop returns the
        /// inverse.
        /// </summary>
        [SerializeField] private bool cannotDrop;
        public bool CanDrop => !cannotDrop;
        [SerializeField] private RarityType rarity;
        public RarityType Rarity => rarity;
        /// <summary>
        /// Equipment never stacks. MaxStackSize comes from GetMaxStackSizeDefault rather than from
        /// a stored field.
        /// </summary>
        public bool IsStackable => false;
        public int MaxStackSize => this.GetMaxStackSizeDefault();

        /// <summary>
        /// Holds the GUID of a StatusEffectData as a string, chosen through the
        /// ScriptableObjectToGuid attribute, rather than a direct object reference. It starts
        /// empty.
        /// </summary>
        [SerializeField, ScriptableObjectToGuid("Optional Status Effect Numeral Reference", typeof(StatusEffectData))]
        private string optionalStatusEffectNumeralReferenceGuid = string.Empty;

        [SerializeField] private List<ActionTagData> actionTags = new List<ActionTagData>();
        /// <summary>
        /// FormerlySerializedAs lets data saved under setBonusDatas load into this list.
        /// </summary>
        [FormerlySerializedAs("setBonusDatas")]
        [SerializeField] private List<VestigeSetData> vestigeSetDatas = new List<VestigeSetData>();

        [SerializeField] private EquipmentType equipmentType;

        /// <summary>
        /// Range limits inspector input to 1 or 2. A new asset starts at 1.
        /// </summary>
        [SerializeField]
        [Range(1, 2)]
        [DisplayIfTrue("equipmentType", (int)EquipmentType.Armor)]
        private int numHairColors = 1;

        /// <summary>
        /// FormerlySerializedAs lets data saved under fixedAttributes load into statEntries.
        /// </summary>
        [Header("Fixed Attributes")]
        [FormerlySerializedAs("fixedAttributes")]
        [SerializeField] private StatEntryListData statEntries = new StatEntryListData();
        [SerializeField] private StatusEffectEntryListData statusEffectEntries = new StatusEffectEntryListData();
        [SerializeField] private PlayerRecordVariableData masteryPlayerRecord;
        [SerializeField] private int minChallengeRatingDropFilter;
        [SerializeField] private int maxChallengeRatingDropFilter;

        [Header("Player Records")]
        [SerializeField] private GenericSerializedListData<PlayerRecordVariableData> playerRecordsToUpdateOnPickup = new GenericSerializedListData<PlayerRecordVariableData>();
        [SerializeField] private GenericSerializedListData<PlayerRecordVariableData> playerRecordsToUpdateOnDrop = new GenericSerializedListData<PlayerRecordVariableData>();
        
        [SerializeField] private List<HelperData> additionalHelperDatas = new List<HelperData>();

        [SerializeField] private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();
        [SerializeField] private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        [SerializeField] private List<PlayerRecordCondition> legacyRequiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        [SerializeField] private bool isQuestItem;

        /// <summary>
        /// A new asset starts with a single CurrencyMultiplier.Default entry rather than an empty
        /// list.
        /// </summary>
        [SerializeField] private List<CurrencyMultiplier> sellValueMultipliers = new List<CurrencyMultiplier> { CurrencyMultiplier.Default };

        [SerializeField]
        private bool canConsume;
        [SerializeField, DisplayIfTrue("canConsume")]
        private bool isCombatOnlyConsumable;

        [Header("Audio")]
        [SerializeField]
        private EventReference consumeSfx;
        
        [Header("Visuals")]
        [SerializeField]
        private AssetReference assetAddressWearable;
        [SerializeField]
        private AssetReference assetAddressLoot;
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;
        [SerializeField]
        private AssetReferenceSprite assetAddressIconLarge;

        [Header("Power Attributes\n  Attack, Defense, etc; number picked relates to rarity")]
        [SerializeField] private AttributeEntryListReference powerAttributes;

        [Header("Utility Attributes\n  Auto-loot range, Movement speed, etc; number picked relates to rarity")]
        [SerializeField] private AttributeEntryListReference utilityAttributes;  

        [Header("Color Set")]
        [SerializeField] private EquipmentColorSetData colorSet;

        [SerializeField, DisplayIfTrue("canConsume")]
        private List<ActionTagData> actionTagsForOnConsume = new List<ActionTagData>();

        [SerializeField, DisplayIfTrue("canConsume")]
        private TargetInfo actionTargetInfoOnConsume = new TargetInfo();
        
        [SerializeField, DisplayIfTrue("canConsume")]
        private GenericSerializedListData<ActionDataWrapper> actionDataWrappersOnConsume = new GenericSerializedListData<ActionDataWrapper>();
        
        [SerializeField, DisplayIfTrue("canConsume")]
        private GenericSerializedListData<PlayerRecordVariableData> playerRecordsToUpdateOnConsume = new GenericSerializedListData<PlayerRecordVariableData>();

        public EquipmentType EquipmentType => equipmentType;

        public CosmeticSlotType CosmeticSlotType => equipmentType.GetCosmeticSlotType();

        public bool ShouldUseInventoryOverflow => false;

        public EntityType EntityType => EntityType.Equipment;
        public EventReference ConsumeSfx => consumeSfx;
        /// <summary>
        /// The IAssetAddress address comes from the wearable reference, not the loot one. Both use
        /// AssetGUID, and a missing reference gives an empty string.
        /// </summary>
        public string AssetAddress => assetAddressWearable?.AssetGUID ?? string.Empty;
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? string.Empty;
        /// <summary>
        /// Icon addresses use RuntimeKey and keep it only when it is a string. Any other key type,
        /// or a missing reference, gives an empty string.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
        /// <summary>
        /// With no usable large icon key, this falls back to AssetAddressIcon, so the small icon is
        /// reused.
        /// </summary>
        public string AssetAddressIconLarge => assetAddressIconLarge?.RuntimeKey as string ?? AssetAddressIcon;
        public int NumHairColors => numHairColors;

        /// <summary>
        /// Returns true unconditionally for this type.
        /// </summary>
        public bool HasEquipmentType()
        {
            return true;
        }

        /// <summary>
        /// Both counts come from the same lists that GetEquipmentAttributeStatEntries and
        /// GetEquipmentAttributeStatusEffectEntries return, so counts and contents always agree.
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

        public IReadOnlyList<VestigeSetData> GetVestigeSetDatas()
        {
            return vestigeSetDatas;
        }

        public IReadOnlyList<StatusEffectEntryData> GetEquipmentAttributeStatusEffectEntries()
        {
            return statusEffectEntries.StatusEffectEntries;
        }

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

        /// <summary>
        /// Builds a new list on every read by copying each wrapper's characterClassType in order.
        /// Editing the result leaves the serialized wrappers untouched, and each call allocates. An
        /// empty filter gives an empty list.
        /// </summary>
        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            get
            {
                List<CharacterClassType> result = new List<CharacterClassType>();
                foreach (CharacterClassTypeWrapper characterClassTypeWrapper in characterClassFilter)
                {
                    result.Add(characterClassTypeWrapper.characterClassType);
                }

                return result;
            }
        }

        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;
        public IReadOnlyList<PlayerRecordCondition> LegacyRequiredPlayerRecordConditions =>
            legacyRequiredPlayerRecordConditions;

        public PlayerRecordVariableData MasteryPlayerRecord
        {
            get => masteryPlayerRecord;
            set => EditorOnlySetter.Set(ref masteryPlayerRecord, value);
        }

        public int MinChallengeRatingDropFilter => minChallengeRatingDropFilter;
        public int MaxChallengeRatingDropFilter => maxChallengeRatingDropFilter;

        /// <summary>
        /// Only quest items are reported as unsellable.
        /// </summary>
        public bool IsSellable => !isQuestItem;
        public IReadOnlyList<CurrencyMultiplier> SellValueMultipliers => sellValueMultipliers;

        public void SetRequiredPlayerRecordConditionsEditorOnly(List<PlayerRecordCondition> conditions)
        {
        }

        public void ClearLegacyRequiredPlayerRecordConditionsEditorOnly()
        {
        }

        public bool CanConsume => canConsume;
        public bool IsCombatOnlyConsumable => isCombatOnlyConsumable;
        public IReadOnlyList<ActionTagData> ActionTagsForOnConsume => actionTagsForOnConsume;
        public TargetInfo ActionTargetInfoOnConsume => actionTargetInfoOnConsume;
        /// <summary>
        /// These unwrap each GenericSerializedListData through its Entries property.
        /// </summary>
        public IReadOnlyList<ActionDataWrapper> ActionDataWrappersOnConsume => actionDataWrappersOnConsume.Entries;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnConsume => playerRecordsToUpdateOnConsume.Entries;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnPickup => playerRecordsToUpdateOnPickup.Entries;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdateOnDrop => playerRecordsToUpdateOnDrop.Entries;
        public IReadOnlyList<HelperData> AdditionalHelperDatas => additionalHelperDatas;
        public string OptionalStatusEffectNumeralReferenceGuid => optionalStatusEffectNumeralReferenceGuid;
    }

    [Serializable]
    public sealed class EquipmentColorSetData : BaseData
    {
        public ColorData PrimaryColor => primaryColor;
        public ColorData SecondaryColor => secondaryColor;
        public ColorData TertiaryColor => tertiaryColor;
        public ColorData QuaternaryColor => quaternaryColor;
        
        [SerializeField]
        private ColorData primaryColor;
        [SerializeField]
        private ColorData secondaryColor;
        [SerializeField]
        private ColorData tertiaryColor;
        [SerializeField]
        private ColorData quaternaryColor;

        /// <summary>
        /// Each of the four setters overwrites all four channels of one color field in place,
        /// taking the values as given with no clamping. For example, SetPrimaryColor(1, 0, 0, 1)
        /// makes the primary color opaque red.
        /// </summary>
        public void SetPrimaryColor(float setR, float setG, float setB, float setA)
        {
            primaryColor.r = setR;
            primaryColor.g = setG;
            primaryColor.b = setB;
            primaryColor.a = setA;
        }
        public void SetSecondaryColor(float setR, float setG, float setB, float setA)
        {
            secondaryColor.r = setR;
            secondaryColor.g = setG;
            secondaryColor.b = setB;
            secondaryColor.a = setA;
        }
        public void SetTertiaryColor(float setR, float setG, float setB, float setA)
        {
            tertiaryColor.r = setR;
            tertiaryColor.g = setG;
            tertiaryColor.b = setB;
            tertiaryColor.a = setA;
        }
        public void SetQuaternaryColor(float setR, float setG, float setB, float setA)
        {
            quaternaryColor.r = setR;
            quaternaryColor.g = setG;
            quaternaryColor.b = setB;
            quaternaryColor.a = setA;
        }
    }

}
