// Stand-ins for the simulation's rolled values and dynamic stats of an equipment item (not rebuilt
// here): plain lists, saved with the item and copied as they are.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed class EquipmentRolls : EquipmentRolls.IReadonly
    {
        public interface IReadonly : IVerifyHash
        {
        }

        public List<int> rolls = new List<int>();

        public EquipmentRolls CopyTo(EquipmentRolls copyTo)
        {
            copyTo.rolls = new List<int>(rolls);
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            foreach (int roll in rolls)
                hash.Advance(roll);
            return hash.hash;
        }
    }

    public sealed class EquipmentDynamicStats : EquipmentDynamicStats.IReadonly
    {
        public interface IReadonly : IVerifyHash
        {
            IEnumerable<StatusEffectDynamicStat> GetDynamicStatsRo();
        }

        public List<StatusEffectDynamicStat> stats = new List<StatusEffectDynamicStat>();

        public IEnumerable<StatusEffectDynamicStat> GetDynamicStatsRo() => stats;

        public EquipmentDynamicStats CopyTo(EquipmentDynamicStats copyTo)
        {
            copyTo.stats = new List<StatusEffectDynamicStat>(stats);
            return copyTo;
        }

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
}
