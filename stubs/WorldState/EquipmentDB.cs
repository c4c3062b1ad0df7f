// Stand-in for the simulation's EquipmentDB (not rebuilt here): the fixed and dynamic stats each
// equipment item carries.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's stat lists of an equipment item.
    /// </summary>
    public sealed partial class EquipmentStatsState
    {
        private readonly List<StatusEffectDynamicStat> stats = new List<StatusEffectDynamicStat>();

        public void Add(StatusEffectDynamicStat stat) => stats.Add(stat);
        public IEnumerable<StatusEffectDynamicStat> GetStatEntriesEnumerableRo() => stats;
        public IEnumerable<StatusEffectDynamicStat> GetDynamicStatsRo() => stats;
    }

    public sealed partial class EquipmentDB : EquipmentDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, (EquipmentStatsState fixedStats, EquipmentStatsState dynamicStats)> items = new Dictionary<EntityHandle, (EquipmentStatsState, EquipmentStatsState)>();

        public void AddEquipment(EntityHandle item) => items[item] = (new EquipmentStatsState(), new EquipmentStatsState());

        public bool GetHasEntity(EntityHandle item) => items.ContainsKey(item);
        public EquipmentStatsState GetStatEntryListState(EntityHandle item) => items[item].fixedStats;
        public EquipmentStatsState GetEquipmentDynamicStats(EntityHandle item) => items[item].dynamicStats;

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle item);
            EquipmentStatsState GetStatEntryListState(EntityHandle item);
            EquipmentStatsState GetEquipmentDynamicStats(EntityHandle item);
        }
    }
}
