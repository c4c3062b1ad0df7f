/*
 * Saved shapes for three kinds of inventory item. Each kind is an item class holding a data id,
 * paired with a wrapper that holds an array of them and says whether it is empty. Newtonsoft
 * writes every field under the short name in its JsonProperty, so saved JSON has to match those
 * names, not the C# field names.
 */
using System;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    [Serializable]
    public sealed class Equipment
    {
        [JsonProperty("id")]
        public string dataId = string.Empty;
        [JsonProperty("lev")]
        public int itemLevel;
        [JsonProperty("rol")]
        public EquipmentRolls rolls = new EquipmentRolls();
        [JsonProperty("dyn")]
        public EquipmentDynamicStats dynamicStats = new EquipmentDynamicStats();

        /// <summary>
        /// Parameterless constructor for JSON reading: the field initializers give an empty id and
        /// fresh rolls and stats objects until the reader fills them.
        /// </summary>
        public Equipment()
        {
        }

        public Equipment(string setDataId, int itemLevel, EquipmentRolls setRolls, EquipmentDynamicStats setDynamicStats)
        {
            dataId = setDataId;
            this.itemLevel = itemLevel;
            rolls = setRolls;
            dynamicStats = setDynamicStats;
        }
    }

    [Serializable]
    public sealed class EquipmentWrapper : IInventoryItemWrapper
    {
        [JsonProperty("eqp")]
        public Equipment[] equipments = new Equipment[0];

        /// <summary>
        /// Empty means a zero-length array; a null array throws here instead of counting as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return equipments.Length == 0;
        }
    }

    [Serializable]
    public sealed class PlainItem
    {
        [JsonProperty("id")]
        public string dataId = string.Empty;

        public PlainItem()
        {
        }

        public PlainItem(string setDataId)
        {
            dataId = setDataId;
        }
    }

    [Serializable]
    public sealed class PlainItemWrapper : IInventoryItemWrapper
    {
        [JsonProperty("itm")]
        public PlainItem[] items = new PlainItem[0];

        public bool IsEmpty()
        {
            return items.Length == 0;
        }
    }

    [Serializable]
    public sealed class PlayerRecordLootPack
    {
        [JsonProperty("id")]
        public string dataId = string.Empty;

        public PlayerRecordLootPack()
        {
        }

        public PlayerRecordLootPack(string setDataId)
        {
            dataId = setDataId;
        }
    }

    [Serializable]
    public sealed class PlayerRecordLootPackWrapper : IInventoryItemWrapper
    {
        [JsonProperty("ltp")]
        public PlayerRecordLootPack[] lootPacks = new PlayerRecordLootPack[0];

        public bool IsEmpty()
        {
            return lootPacks.Length == 0;
        }
    }
}
