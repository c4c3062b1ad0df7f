// Stand-in for the simulation engine's status effect database and its status effect states (not
// rebuilt here): the reads of the action-graph nodes. It holds stack counts, not the instances that
// the engine would add, so a unit has no instances here, and its effective stacks are its stacks.
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    public sealed partial class StatusEffectDB
    {
        public IEnumerable<StatusEffectState.IReadOnly> GetStatusEffects(EntityHandle unit) => Enumerable.Empty<StatusEffectState.IReadOnly>();

        public int GetNumEffectiveStacks(EntityHandle unit, StatusEffectData statusEffectData, AbilityDB.IReadonly abilityDB) => GetNumStacks(unit, statusEffectData.Guid);

        public bool TryGetStatusEffectStateCopy(EntityHandle unit, Handle<StatusEffect> instanceHandle, ref StatusEffectState stateCopy) => false;

        public partial interface IReadonly
        {
            IEnumerable<StatusEffectState.IReadOnly> GetStatusEffects(EntityHandle unit);
            int GetNumEffectiveStacks(EntityHandle unit, StatusEffectData statusEffectData, AbilityDB.IReadonly abilityDB);
            bool TryGetStatusEffectStateCopy(EntityHandle unit, Handle<StatusEffect> instanceHandle, ref StatusEffectState stateCopy);
        }
    }

    public sealed class StatusEffectState : StatusEffectState.IReadOnly
    {
        public string StatusDataId { get; private set; }
        public int Stacks { get; private set; }
        public EntityHandle SourceUnitEntityHandle { get; private set; }

        public int GetEffectiveStacks(AbilityDB.IReadonly abilityDB, StatusEffectData statusEffectData) => Stacks;

        public interface IReadOnly
        {
            string StatusDataId { get; }
            int Stacks { get; }
            EntityHandle SourceUnitEntityHandle { get; }
            int GetEffectiveStacks(AbilityDB.IReadonly abilityDB, StatusEffectData statusEffectData);
        }
    }
}
