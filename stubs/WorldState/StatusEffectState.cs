// Stand-in for the simulation's status-effect state records (not rebuilt here): an effect on a
// unit, the dynamic stats it carries, and what removing it took away.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed class StatusEffectState : StatusEffectState.IReadOnly
    {
        public string StatusDataId { get; set; } = string.Empty;
        public int Stacks { get; set; }
        public EntityHandle SourceUnitEntityHandle { get; set; }
        public EntityHandle ContextEquipmentHandle;
        public List<StatusEffectDynamicStat> DynamicStats = new List<StatusEffectDynamicStat>();

        /// <summary>
        /// The stacks that count; the simulation's stack modifiers are not rebuilt, so all of them.
        /// </summary>
        public int GetEffectiveStacks(AbilityDB.IReadonly abilityDB, StatusEffectData statusEffectData) => Stacks;

        public interface IReadOnly
        {
            string StatusDataId { get; }
            int Stacks { get; }
            EntityHandle SourceUnitEntityHandle { get; }
            int GetEffectiveStacks(AbilityDB.IReadonly abilityDB, StatusEffectData statusEffectData);
        }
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
