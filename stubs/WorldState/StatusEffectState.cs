// Stand-in for the simulation's status-effect state records (not rebuilt here): an effect on a
// unit, the dynamic stats it carries, and what removing it took away.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed class StatusEffectState
    {
        public string StatusDataId = string.Empty;
        public EntityHandle ContextEquipmentHandle;
        public List<StatusEffectDynamicStat> DynamicStats = new List<StatusEffectDynamicStat>();
    }

    public readonly struct StatusEffectDynamicStat
    {
        public readonly int StatValue;
        public readonly string StatDataGuid;

        public StatusEffectDynamicStat(int statValue, string statDataGuid)
        {
            StatValue = statValue;
            StatDataGuid = statDataGuid;
        }
    }

    public struct RemovedStatusEffectInfo
    {
        public StatusEffectState statusEffectState;
        public int stacksRemoved;
    }
}
