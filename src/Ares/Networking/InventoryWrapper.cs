/*
 * Shapes a character's saved inventory as JSON through Newtonsoft: the items in their slots,
 * attached cosmetics, unlocked and favourite trinkets, tints, face decals, currencies and a kept
 * copy of a reset look. Each field is written under the short name in its JsonProperty, so stored
 * saves must match those names. An InventoryItem holds its item in one of four wrappers;
 * GetEntityType picks the first non-empty one, and GetDataId and GetItemLevel then read from that
 * wrapper. Optional values carry a separate flag saying whether they were saved, and the full
 * InventoryWrapper constructor sets each flag from whether the value was null.
 */
using System;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A colour as the raw fixed-point bits of each channel.
    /// </summary>
    [Serializable]
    public sealed class FixColor3Raw
    {
        /// <summary>
        /// Each channel is stored as a fixed-point value's raw integer, so the colour round-trips
        /// exactly.
        /// </summary>
        [JsonProperty("r")]
        public int r;
        [JsonProperty("g")]
        public int g;
        [JsonProperty("b")]
        public int b;

        /// <summary>
        /// Parameterless constructor for JSON reading; the channels stay 0 until read.
        /// </summary>
        public FixColor3Raw()
        {
        }

        public FixColor3Raw(int setR, int setG, int setB)
        {
            r = setR;
            g = setG;
            b = setB;
        }
    }

    /// <summary>
    /// A face decal as saved: its data guid and its placement in raw fixed-point bits.
    /// </summary>
    [Serializable]
    public sealed class CharacterFaceDecalRaw
    {
        [JsonProperty("id")]
        public string decalDataGuid = string.Empty;
        /// <summary>
        /// Placement and scale are raw fixed-point integers, like the tint channels.
        /// </summary>
        [JsonProperty("px")]
        public int positionXRaw;
        [JsonProperty("py")]
        public int positionYRaw;
        [JsonProperty("sc")]
        public int scaleRaw;
    }

    [Serializable]
    public sealed class CosmeticItem
    {
        [JsonProperty("id")]
        public string cosmeticGuid = string.Empty;
        [JsonProperty("slt")]
        public CosmeticSlotType attachedSlot;
    }

    [Serializable]
    public sealed class ClassCosmeticItems
    {
        [JsonProperty("cls")]
        public CharacterClassType characterClassType;
        /// <summary>
        /// Cosmetics attached for this one class, kept apart from attachedCosmeticItemsAllClasses
        /// in InventoryWrapper.
        /// </summary>
        [JsonProperty("cos")]
        public CosmeticItem[] cosmeticItems = new CosmeticItem[0];
    }

    /// <summary>
    /// An unlocked trinket and the classes it is equipped on.
    /// </summary>
    [Serializable]
    public sealed class TrinketItem
    {
        [JsonProperty("id")]
        public string trinketGuid = string.Empty;
        [JsonProperty("eqc")]
        public string[] equippedClasses = new string[0];

        public string GetTrinketGuid()
        {
            return trinketGuid;
        }

        /// <summary>
        /// Compares classGuid exactly, using the default string equality, so a difference in case
        /// counts as not equipped; an empty array gives false.
        /// </summary>
        public bool GetIsEquipped(string classGuid)
        {
            return Array.IndexOf(equippedClasses, classGuid) >= 0;
        }
    }

    /// <summary>
    /// One inventory slot: where it is, how many, and the item as the wrapper of its type; the
    /// wrappers of the other types are empty.
    /// </summary>
    [Serializable]
    public sealed class InventoryItem
    {
        [JsonProperty("loc")]
        public InventoryLocation location;
        [JsonProperty("cnt")]
        public int stackCount;
        /// <summary>
        /// All four wrappers start empty, so a new item has no type until one is filled; JSON that
        /// sets a wrapper to null is handled by the null checks in GetEntityType.
        /// </summary>
        [JsonProperty("eqw")]
        public EquipmentWrapper equipmentWrapper = new EquipmentWrapper();
        [JsonProperty("piw")]
        public PlainItemWrapper plainItemWrapper = new PlainItemWrapper();
        [JsonProperty("qlw")]
        public QuestRewardLootPackWrapper questRewardLootPackWrapper = new QuestRewardLootPackWrapper();
        [JsonProperty("plw")]
        public PlayerRecordLootPackWrapper playerRecordLootPackWrapper = new PlayerRecordLootPackWrapper();

        /// <summary>
        /// The type of the first wrapper that holds an item, or None.
        /// </summary>
        public EntityType GetEntityType()
        {
            // Checked in a fixed order, so an item with more than one filled wrapper reports the
            // first of equipment, plain item, quest reward pack and player record pack.
            if (equipmentWrapper != null && !equipmentWrapper.IsEmpty())
                return EntityType.Equipment;
            if (plainItemWrapper != null && !plainItemWrapper.IsEmpty())
                return EntityType.PlainItem;
            if (questRewardLootPackWrapper != null && !questRewardLootPackWrapper.IsEmpty())
                return EntityType.QuestRewardLootPack;
            if (playerRecordLootPackWrapper != null && !playerRecordLootPackWrapper.IsEmpty())
                return EntityType.PlayerRecordLootPack;
            return EntityType.None;
        }

        public string GetDataId()
        {
            // For the arrays indexed directly, GetEntityType has already found them non-empty, so
            // index 0 exists; the quest reward pack goes through its wrapper's own accessor.
            switch (GetEntityType())
            {
                case EntityType.Equipment: return equipmentWrapper.equipments[0].dataId;
                case EntityType.PlainItem: return plainItemWrapper.items[0].dataId;
                case EntityType.QuestRewardLootPack: return questRewardLootPackWrapper.GetFirstDataId();
                case EntityType.PlayerRecordLootPack: return playerRecordLootPackWrapper.lootPacks[0].dataId;
                // An item with no filled wrapper gives an empty id rather than null.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Equipment and quest reward loot packs have a level; other items are level 1.
        /// </summary>
        public int GetItemLevel()
        {
            switch (GetEntityType())
            {
                case EntityType.Equipment: return equipmentWrapper.equipments[0].itemLevel;
                case EntityType.QuestRewardLootPack: return questRewardLootPackWrapper.GetFirstItemLevel();
                // Plain items, player record packs and items with no type all fall here.
                default: return 1;
            }
        }
    }

    /// <summary>
    /// The look a character had before its appearance was reset, kept to give it back.
    /// </summary>
    [Serializable]
    public sealed class ResetCharacterAppearanceWrapper
    {
        [JsonProperty("itm")]
        public InventoryItem[] inventoryItems = new InventoryItem[0];
        /// <summary>
        /// Same flag pairing as InventoryWrapper: read a value only when its flag is true.
        /// </summary>
        [JsonProperty("bt")]
        public FixColor3Raw characterBodyTintRaw;
        [JsonProperty("btv")]
        public bool characterBodyTintRawHasValue;
        [JsonProperty("ht")]
        public FixColor3Raw[] characterHairTintsRaw;
        [JsonProperty("htv")]
        public bool characterHairTintsRawHasValue;
        [JsonProperty("fd")]
        public CharacterFaceDecalRaw[] characterFaceDecalsRaw;
        [JsonProperty("fdv")]
        public bool characterFaceDecalsRawHasValue;
    }

    /// <summary>
    /// A character's inventory as saved. The tints and decals are optional: each has a flag that
    /// says whether it was saved.
    /// </summary>
    public sealed class InventoryWrapper : IPlayerSaveJsonBlob
    {
        /// <summary>
        /// The model version passed to the full constructor; a parameterless read leaves it 0 when
        /// the JSON lacks it.
        /// </summary>
        [JsonProperty("ver")]
        public int version;
        [JsonProperty("itm")]
        public InventoryItem[] inventoryItems = new InventoryItem[0];
        [JsonProperty("cac")]
        public CosmeticItem[] attachedCosmeticItemsAllClasses = new CosmeticItem[0];
        [JsonProperty("cpc")]
        public ClassCosmeticItems[] attachedCosmeticItemsPerClass = new ClassCosmeticItems[0];
        [JsonProperty("utr")]
        public TrinketItem[] unlockedTrinkets = new TrinketItem[0];
        [JsonProperty("ftr")]
        public string[] favoriteTrinketDataIds = new string[0];
        /// <summary>
        /// A separate trinket list kept for daily challenges, meaningful only when
        /// trinketsDailiesBackupIsSet is true; the constructor takes that flag from the caller
        /// rather than from the list.
        /// </summary>
        [JsonProperty("dtr")]
        public TrinketItem[] unlockedTrinketsDailiesBackup = new TrinketItem[0];
        [JsonProperty("dts")]
        public bool trinketsDailiesBackupIsSet;
        [JsonProperty("bt")]
        public FixColor3Raw characterBodyTintRaw;
        [JsonProperty("btv")]
        public bool characterBodyTintRawHasValue;
        [JsonProperty("ht")]
        public FixColor3Raw[] characterHairTintsRaw;
        [JsonProperty("htv")]
        public bool characterHairTintsRawHasValue;
        [JsonProperty("fd")]
        public CharacterFaceDecalRaw[] characterFaceDecalsRaw;
        [JsonProperty("fdv")]
        public bool characterFaceDecalsRawHasValue;
        /// <summary>
        /// Currencies are longs, so amounts beyond the int range fit.
        /// </summary>
        [JsonProperty("gld")]
        public long inventoryGoldCurrencyAmount;
        [JsonProperty("trk")]
        public long inventoryTrinketCurrencyAmount;
        /// <summary>
        /// Whether resetCharacterAppearance holds a kept look; it is passed in separately, not
        /// derived from the wrapper being null.
        /// </summary>
        [JsonProperty("hra")]
        public bool hasResetCharacterAppearance;
        [JsonProperty("rca")]
        public ResetCharacterAppearanceWrapper resetCharacterAppearance;

        /// <summary>
        /// Parameterless constructor for JSON reading; the arrays start empty, while the tints,
        /// decals and reset look stay null with their flags false.
        /// </summary>
        public InventoryWrapper()
        {
        }

        public InventoryWrapper(int modelVersion, InventoryItem[] inventoryItems, CosmeticItem[] cosmeticItems, ClassCosmeticItems[] classCosmeticItems,
            TrinketItem[] trinketItems, string[] favoriteTrinketIds, TrinketItem[] trinketsForDailyChallenge, bool hasValidTrinketsForDailyChallenge,
            FixColor3Raw bodyTintOrNull, FixColor3Raw[] hairTintsOrNull, CharacterFaceDecalRaw[] faceDecalsOrNull, long goldAmount, long trinketAmount,
            bool hasResetCharacterAppearance, ResetCharacterAppearanceWrapper resetCharacterAppearanceOrNull)
        {
            version = modelVersion;
            // The arrays are kept by reference, and a null argument replaces the empty default.
            this.inventoryItems = inventoryItems;
            attachedCosmeticItemsAllClasses = cosmeticItems;
            attachedCosmeticItemsPerClass = classCosmeticItems;
            unlockedTrinkets = trinketItems;
            favoriteTrinketDataIds = favoriteTrinketIds;
            unlockedTrinketsDailiesBackup = trinketsForDailyChallenge;
            trinketsDailiesBackupIsSet = hasValidTrinketsForDailyChallenge;
            characterBodyTintRaw = bodyTintOrNull;
            // Each HasValue flag only records whether the argument was null, so an empty array
            // still counts as saved, while null means not saved.
            characterBodyTintRawHasValue = bodyTintOrNull != null;
            characterHairTintsRaw = hairTintsOrNull;
            characterHairTintsRawHasValue = hairTintsOrNull != null;
            characterFaceDecalsRaw = faceDecalsOrNull;
            characterFaceDecalsRawHasValue = faceDecalsOrNull != null;
            inventoryGoldCurrencyAmount = goldAmount;
            inventoryTrinketCurrencyAmount = trinketAmount;
            this.hasResetCharacterAppearance = hasResetCharacterAppearance;
            resetCharacterAppearance = resetCharacterAppearanceOrNull;
        }
    }
}
