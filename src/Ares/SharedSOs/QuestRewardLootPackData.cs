/*
 * Defines a quest reward loot pack as an item asset. It stores localization keys, action tags,
 * rarity, icon and loot asset references, a loot list filter pair, a character class filter and
 * player record conditions. Item behaviour is fixed by the type rather than set per asset: it
 * cannot drop or be sold, it never stacks past one, it routes to inventory overflow, and it has no
 * color set and no helper data. Callers read the stored filter pair through GetLootListFilterPair.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class QuestRewardLootPackData : BaseData, IItemable, INameable, IDescribeable, IFlavorText, IRarity, IGuid, IAssetAddressIcon, ILootable {
    public string NameKey => itemName;
    /// <summary>
    /// Combines the Unity object name with the name key and Guid into one label, which makes packs
    /// easy to tell apart in logs.
    /// </summary>
    public string DebugName => "QuestRewardLootPackData-" + name + " (" + NameKey + " " + Guid + ")";
    public string DescriptionKey => description;
    public string FlavorTextKey => flavorText;
    public IReadOnlyList<ActionTagData> ActionTags => actionTags;
    /// <summary>
    /// These item properties are constants for every pack, whatever the asset holds.
    /// </summary>
    public bool CanDrop => false;
    /// <summary>
    /// RuntimeKey is cast with 'as', so an unassigned reference and a non-string key both give an
    /// empty string instead of null.
    /// </summary>
    public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
    /// <summary>
    /// Uses the loot reference's AssetGUID rather than its runtime key; an unassigned reference
    /// gives an empty string.
    /// </summary>
    public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? string.Empty ;
    public RarityType Rarity => rarity;
    /// <summary>
    /// Stacking is off and the stack size is pinned to 1.
    /// </summary>
    public bool IsStackable => false;
    public int MaxStackSize => 1;
    public bool ShouldUseInventoryOverflow => true;
    public EntityType EntityType => EntityType.QuestRewardLootPack;

    [SerializeField]
    private string itemName = string.Empty;
    [Description]
    [SerializeField]
    private string description = string.Empty;
    [SerializeField]
    [Description]
    private string flavorText = string.Empty;
    [SerializeField]
    private List<ActionTagData> actionTags = new List<ActionTagData>();
    [SerializeField]
    private RarityType rarity = RarityType.Common;
    [SerializeField]
    [Header("Visuals")]
    private AssetReference assetAddressLoot;
    [SerializeField]
    private AssetReferenceSprite assetAddressIcon;

    [SerializeField]
    [Header("Loot Pack")]
    private LootListFilterPair lootListFilterPair;
    [SerializeField]
    private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();
    [SerializeField]
    private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
    /// <summary>
    /// Unwraps each serialized wrapper into its enum value and builds a new list on every read.
    /// Repeated reads therefore allocate, and edits to the returned list never reach the asset.
    /// </summary>
    public IReadOnlyList<CharacterClassType> CharacterClassFilter {
        get {
            List<CharacterClassType> characterClassFilters = new List<CharacterClassType>();
            foreach (CharacterClassTypeWrapper c in characterClassFilter) {
                characterClassFilters.Add(c.characterClassType);
            }
            return characterClassFilters;
        }
    }
    public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;

    public bool IsSellable => false;
    /// <summary>
    /// Always empty; no helper data is attached to a loot pack.
    /// </summary>
    public IReadOnlyList<HelperData> AdditionalHelperDatas => System.Array.Empty<HelperData>();

    public LootListFilterPair GetLootListFilterPair() {
        return lootListFilterPair;
    }

    /// <summary>
    /// Loot packs carry no equipment color set, so this always returns null.
    /// </summary>
    public EquipmentColorSetData GetColorSet() {
        return null;
    }
}
}
