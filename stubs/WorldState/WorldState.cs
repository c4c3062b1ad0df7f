// Stand-in for the simulation engine's world state (not rebuilt here): it holds the world-state
// databases, which keep what the project's code writes into them and answer reads from that.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class WorldState : WorldState.IReadonly
    {
        private readonly UnitCombatDB unitCombatDB = new UnitCombatDB();
        private readonly StatusEffectDB statusEffectDB = new StatusEffectDB();

        public UnitCombatDB GetUnitCombatDB() => unitCombatDB;
        public StatusEffectDB GetStatusEffectDB() => statusEffectDB;
        public UnitCombatDB.IReadonly GetUnitCombatDBRo() => unitCombatDB;
        public StatusEffectDB.IReadonly GetStatusEffectDBRo() => statusEffectDB;

        public partial interface IReadonly
        {
            UnitCombatDB.IReadonly GetUnitCombatDBRo();
            StatusEffectDB.IReadonly GetStatusEffectDBRo();
        }
    }

    public sealed partial class UnitCombatDB : UnitCombatDB.IReadonly
    {
        private readonly Dictionary<(EntityHandle, string), int> stats = new Dictionary<(EntityHandle, string), int>();
        private readonly Dictionary<EntityHandle, int> aiBehaviorIndices = new Dictionary<EntityHandle, int>();

        public void SetCurrentAIBehaviorIndex(EntityHandle unit, int index) => aiBehaviorIndices[unit] = index;

        public int GetCurrentAIBehaviorIndex(EntityHandle unit) => aiBehaviorIndices.TryGetValue(unit, out int index) ? index : 0;

        public void SetStat(EntityHandle unit, string statDataGuid, int value) => stats[(unit, statDataGuid)] = value;

        public int GetFunctionalStat(EntityHandle unit, string statDataGuid) => stats.TryGetValue((unit, statDataGuid), out int value) ? value : 0;

        public partial interface IReadonly
        {
            int GetFunctionalStat(EntityHandle unit, string statDataGuid);
            int GetCurrentAIBehaviorIndex(EntityHandle unit);
        }
    }

    public sealed partial class StatusEffectDB : StatusEffectDB.IReadonly
    {
        private readonly Dictionary<(EntityHandle, string), int> stacks = new Dictionary<(EntityHandle, string), int>();

        public void SetNumStacks(EntityHandle unit, string statusEffectDataGuid, int numStacks) => stacks[(unit, statusEffectDataGuid)] = numStacks;

        public int GetNumStacks(EntityHandle unit, string statusEffectDataGuid) => stacks.TryGetValue((unit, statusEffectDataGuid), out int value) ? value : 0;

        public partial interface IReadonly
        {
            int GetNumStacks(EntityHandle unit, string statusEffectDataGuid);
        }
    }
}
