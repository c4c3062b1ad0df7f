// Stand-ins for the simulation's item databases (not rebuilt here): the data guid of each plain
// item and loot pack entity, and a quest reward loot pack's level.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class PlainItemDB : PlainItemDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, string> itemDataIds = new Dictionary<EntityHandle, string>();

        public void AddItem(EntityHandle item, string itemDataId) => itemDataIds[item] = itemDataId;
        public void RemoveItem(EntityHandle item) => itemDataIds.Remove(item);
        public string GetItemDataId(EntityHandle item) => itemDataIds.TryGetValue(item, out string id) ? id : string.Empty;

        public partial interface IReadonly
        {
            string GetItemDataId(EntityHandle item);
        }
    }

    public sealed partial class QuestRewardLootPackDB : QuestRewardLootPackDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, (string dataId, int lootLevel)> items = new Dictionary<EntityHandle, (string, int)>();

        public void AddItem(EntityHandle item, string itemDataId, int lootLevel) => items[item] = (itemDataId, lootLevel);
        public void RemoveItem(EntityHandle item) => items.Remove(item);
        public string GetItemDataId(EntityHandle item) => items.TryGetValue(item, out var entry) ? entry.dataId : string.Empty;
        public int GetItemLootLevel(EntityHandle item) => items.TryGetValue(item, out var entry) ? entry.lootLevel : 0;

        public partial interface IReadonly
        {
            string GetItemDataId(EntityHandle item);
            int GetItemLootLevel(EntityHandle item);
        }
    }

    public sealed partial class PlayerRecordLootPackDB : PlayerRecordLootPackDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, string> itemDataIds = new Dictionary<EntityHandle, string>();

        public void AddItem(EntityHandle item, string itemDataId) => itemDataIds[item] = itemDataId;
        public void RemoveItem(EntityHandle item) => itemDataIds.Remove(item);
        public string GetItemDataId(EntityHandle item) => itemDataIds.TryGetValue(item, out string id) ? id : string.Empty;

        public partial interface IReadonly
        {
            string GetItemDataId(EntityHandle item);
        }
    }
}
