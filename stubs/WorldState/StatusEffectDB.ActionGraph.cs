// Stand-in for the simulation engine's status effect database (not rebuilt here): the reads of the
// action-graph nodes. It holds stack counts, one state per effect on a unit, not the instances the
// engine would add, so a unit's effective stacks are its stacks.
using System.Collections.Generic;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    public sealed partial class StatusEffectDB
    {
        public IEnumerable<StatusEffectState.IReadOnly> GetStatusEffects(EntityHandle unit)
        {
            foreach (var pair in stacks)
            {
                if (pair.Key.Item1 == unit && pair.Value > 0)
                    yield return new StatusEffectState { StatusDataId = pair.Key.Item2, Stacks = pair.Value };
            }
        }

        public int GetNumEffectiveStacks(EntityHandle unit, StatusEffectData statusEffectData, AbilityDB.IReadonly abilityDB) => GetNumStacks(unit, statusEffectData.Guid);

        public bool TryGetStatusEffectStateCopy(EntityHandle unit, Handle<StatusEffect> instanceHandle, ref StatusEffectState stateCopy) => false;

        public partial interface IReadonly
        {
            IEnumerable<StatusEffectState.IReadOnly> GetStatusEffects(EntityHandle unit);
            int GetNumEffectiveStacks(EntityHandle unit, StatusEffectData statusEffectData, AbilityDB.IReadonly abilityDB);
            bool TryGetStatusEffectStateCopy(EntityHandle unit, Handle<StatusEffect> instanceHandle, ref StatusEffectState stateCopy);
        }
    }
}
