// Stand-in for the simulation's StatusEffectDB (not rebuilt here): the stacks of each status effect
// on each unit, kept as the project's code writes them.
using System.Collections.Generic;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    public sealed partial class StatusEffectDB : StatusEffectDB.IReadonly
    {
        private readonly Dictionary<(EntityHandle, string), int> stacks = new Dictionary<(EntityHandle, string), int>();
        private readonly Dictionary<(EntityHandle, Handle<StatusEffect>), List<StatusEffectDynamicStat>> dynamicStats = new Dictionary<(EntityHandle, Handle<StatusEffect>), List<StatusEffectDynamicStat>>();

        public void SetNumStacks(EntityHandle unit, string statusEffectDataGuid, int numStacks) => stacks[(unit, statusEffectDataGuid)] = numStacks;

        public int GetNumStacks(EntityHandle unit, string statusEffectDataGuid) => stacks.TryGetValue((unit, statusEffectDataGuid), out int value) ? value : 0;

        /// <summary>
        /// Takes every status effect off the unit, returning each with the stacks it had.
        /// </summary>
        public List<(string, int)> RemoveAll(EntityHandle unit)
        {
            var removed = new List<(string, int)>();
            foreach (var key in new List<(EntityHandle, string)>(stacks.Keys))
            {
                if (key.Item1 == unit)
                {
                    removed.Add((key.Item2, stacks[key]));
                    stacks.Remove(key);
                }
            }
            return removed;
        }

        /// <summary>
        /// Proc counts are the simulation's; none are kept here.
        /// </summary>
        public void ClearProcEffectCountsForTurn(EntityHandle unit)
        {
        }

        public void AddDynamicStatToStatusEffect(EntityHandle unit, Handle<StatusEffect> statusEffect, StatusEffectDynamicStat dynamicStat)
        {
            if (!dynamicStats.TryGetValue((unit, statusEffect), out var list))
                dynamicStats.Add((unit, statusEffect), list = new List<StatusEffectDynamicStat>());
            list.Add(dynamicStat);
        }

        public partial interface IReadonly
        {
            int GetNumStacks(EntityHandle unit, string statusEffectDataGuid);
        }
    }
}
