// Stand-in for the simulation's EquipmentDB (continued; not rebuilt here): the data guid, level and
// rolls of each equipment item, as the load helper gives them.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class EquipmentStatsState : EquipmentDynamicStats.IReadonly
    {
        public int GetVerifyHash(VerifyHash hash)
        {
            foreach (StatusEffectDynamicStat stat in stats)
            {
                hash.Advance(stat.StatDataGuid);
                hash.Advance(stat.StatValue);
            }
            return hash.hash;
        }
    }

    public sealed partial class EquipmentDB
    {
        private readonly Dictionary<EntityHandle, (string dataId, int itemLevel, EquipmentRolls rolls)> equipment = new Dictionary<EntityHandle, (string, int, EquipmentRolls)>();

        public void AddEquipment(EntityHandle item, string equipmentDataId, int itemLevel, EquipmentRolls rolls, EquipmentDynamicStats dynamicStats)
        {
            AddEquipment(item);
            equipment[item] = (equipmentDataId, itemLevel, rolls.CopyTo(new EquipmentRolls()));
            foreach (StatusEffectDynamicStat stat in dynamicStats.GetDynamicStatsRo())
                GetEquipmentDynamicStats(item).Add(stat);
        }

        public void RemoveEquipment(EntityHandle item)
        {
            items.Remove(item);
            equipment.Remove(item);
        }

        public string GetEquipmentDataId(EntityHandle item) => equipment[item].dataId;
        public int GetItemLevel(EntityHandle item) => equipment[item].itemLevel;
        public EquipmentRolls.IReadonly GetEquipmentRolls(EntityHandle item) => equipment[item].rolls;
        public EquipmentRolls CopyEquipmentRolls(EntityHandle item, EquipmentRolls copyTo) => equipment[item].rolls.CopyTo(copyTo);

        public EquipmentDynamicStats CopyEquipmentDynamicStats(EntityHandle item, EquipmentDynamicStats copyTo)
        {
            copyTo.stats = new List<StatusEffectDynamicStat>(GetEquipmentDynamicStats(item).GetDynamicStatsRo());
            return copyTo;
        }

        public partial interface IReadonly
        {
            string GetEquipmentDataId(EntityHandle item);
            int GetItemLevel(EntityHandle item);
            EquipmentRolls.IReadonly GetEquipmentRolls(EntityHandle item);
            EquipmentRolls CopyEquipmentRolls(EntityHandle item, EquipmentRolls copyTo);
            EquipmentDynamicStats CopyEquipmentDynamicStats(EntityHandle item, EquipmentDynamicStats copyTo);
        }
    }
}
