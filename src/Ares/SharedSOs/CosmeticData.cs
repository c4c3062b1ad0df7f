/*
 * Describes one cosmetic as serialized data: its slot, an emote type, a price entry, localization
 * keys, addressable references for the worn prefab, the unequipped model and several sprites, plus
 * class and player record filters. The slot drives every equipment query, since EquipmentType,
 * HasEquipmentType and GetEquipmentType all pass the serialized slot to CosmeticSlotTypeHelper.
 * The icon getters chain fallbacks: the store icon falls back to the large icon, which falls back
 * to the small icon. Unlike bundles, cosmetics report the Cosmetic entity type and pass through
 * their own action tags and required conditions.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs {
    [LocTable("SoCosmeticDataStringTable")]
    public sealed class CosmeticData : BaseData, IGuid, INameable, IDescribeable, IFlavorText, IAssetAddressIcon, IAssetAddressIconLarge, IAssetAddressIconStore, IAssetAddress, IEquipmentVisual, IItemable, IRarity {
        public string NameKey => this.cosmeticName;
        public string DebugName => $"{nameof(CosmeticData)}-{this.name} ({this.NameKey} {this.Guid})";

        public string DescriptionKey => this.description;
        public string FlavorTextKey => this.flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => this.actionTags;
        public bool CanDrop => false;
        public CosmeticSlotType CosmeticSlotType => this.slot;
        public EmoteType EmoteType => this.emoteType; // Always Invalid if not an Emote slot type cosmetic
        public CosmeticCostData CostData => this.costData;
        public bool PromoDlcOrIgnoreItem => this.promoDlcOrIgnoreItem;
        /// <summary>
        /// Computed from the slot on each read, so it always agrees with GetEquipmentType and needs
        /// no separately stored value.
        /// </summary>
        public EquipmentType EquipmentType => CosmeticSlotTypeHelper.GetEquipmentType(this.slot);
        public bool IsStackable => false;
        public int MaxStackSize => 1;
        public bool ShouldUseInventoryOverflow => false;
        public EntityType EntityType => EntityType.Cosmetic;
        public RarityType Rarity => RarityType.Legendary; // All Uniques are legendary
        public bool IsSellable => false;
        /// <summary>
        /// The wearable and unequipped addresses use the reference's asset GUID, while the sprite
        /// addresses below use its runtime key cast to string; a null reference yields an empty
        /// string in both forms.
        /// </summary>
        public string AssetAddress => this.assetAddressWearable?.AssetGUID ?? string.Empty;
        public string AssetAddressUnequipped => this.assetAddressUnequipped?.AssetGUID ?? string.Empty;
        public string AssetAddressIcon => this.assetAddressIcon?.RuntimeKey as string ?? string.Empty;

        /// <summary>
        /// Used in TooltipSelector and equipment screen
        /// </summary>
        public string AssetAddressIconLarge {
            get {
                // An empty or non-string key counts as unset and triggers the fallback to the
                // small icon.
                string result = this.assetAddressIconLarge?.RuntimeKey as string ?? string.Empty;
                if (string.IsNullOrEmpty(result)) {
                    result = this.AssetAddressIcon;
                }

                return result;
            }
        }

        /// <summary>
        /// Used in shop
        /// </summary>
        public string AssetAddressIconStore {
            get {
                // Falls back through AssetAddressIconLarge, so with only the small icon assigned,
                // the store, large and small icons all resolve to that one address.
                string result = this.assetAddressIconStore?.RuntimeKey as string ?? string.Empty;
                if (string.IsNullOrEmpty(result)) {
                    result = this.AssetAddressIconLarge;
                }

                return result;
            }
        }

        public string AssetAddressNameplate => this.assetAddressNameplate?.RuntimeKey as string ?? string.Empty;

        public InteractableData OptionalInteractableData => this.optionalInteractableData;

        public IReadOnlyList<CharacterClassType> CharacterClassFilter => this.characterClassFilter;
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => this.requiredPlayerRecordConditions;

        public bool HasEquipmentType() {
            return CosmeticSlotTypeHelper.HasEquipmentType(this.slot);
        }

        public EquipmentType GetEquipmentType() {
            return CosmeticSlotTypeHelper.GetEquipmentType(this.slot);
        }

        public EquipmentColorSetData GetColorSet() {
            return null;
        }

        public IReadOnlyList<HelperData> AdditionalHelperDatas => System.Array.Empty<HelperData>();

        [LocalizeAttribute(false)]
        [SerializeField]
        private string cosmeticName = string.Empty;

        [LocalizeAttribute(false)]
        [Description]
        [SerializeField]
        private string description = string.Empty;
        
        [Description]
        [LocalizeAttribute(false)]
        [SerializeField]
        private string flavorText = string.Empty;
        
        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        /// <summary>
        /// The slot determines EquipmentType; changing it also changes what HasEquipmentType and
        /// GetEquipmentType report.
        /// </summary>
        [SerializeField]
        private CosmeticSlotType slot;
        
        [SerializeField]
        private EmoteType emoteType;
        
        [SerializeField]
        private CosmeticCostData costData;

        /// <summary>
        /// Owned automatically, not sold on the shop
        /// </summary>
        [SerializeField]
        private bool promoDlcOrIgnoreItem;

        [Header("Asset reference for a 3D prefab that will be rendered in world")]
        [SerializeField]
        private AssetReference assetAddressWearable;

        [SerializeField]
        private AssetReference assetAddressUnequipped;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;

        [SerializeField]
        private AssetReferenceSprite assetAddressIconLarge;

        [SerializeField]
        private AssetReferenceSprite assetAddressIconStore;

        [SerializeField]
        private AssetReferenceSprite assetAddressNameplate;

        [SerializeField]
        private InteractableData optionalInteractableData;

        [SerializeField]
        private List<CharacterClassType> characterClassFilter = new List<CharacterClassType>();

        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
    }
}
