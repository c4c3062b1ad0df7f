// Stand-in for the simulation engine's unit combat database (not rebuilt here): the reads of the
// action-graph nodes, answered from what the project's code writes; what nothing here writes (target
// locks, invulnerability, near death, the run's action count) reads as for a unit with none.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB
    {
        private int corruption;

        public bool GetDirectTargetIsLocked(EntityHandle unit) => false;

        public bool GetInvulnerable(EntityHandle unit) => false;

        public bool IsPreSpawned(EntityHandle unit) => Get<bool>(unit, "isPreSpawned");

        public bool GetIsNearDeath(EntityHandle unit) => false;

        /// <summary>
        /// The units of any of the given teams, in spawn order.
        /// </summary>
        public IEnumerable<EntityHandle> GetUnitsOnTeam(Team team) => units.FindAll(unit => (GetTeam(unit) & team) != 0);

        public void IncrementCorruption(int amount) => corruption += amount;
        public int GetCorruption() => corruption;

        public int GetActionCount() => 0;

        public partial interface IReadonly
        {
            EntityHandle GetDirectTargetEntityHandle(EntityHandle unit);
            bool GetDirectTargetIsLocked(EntityHandle unit);
            bool GetInvulnerable(EntityHandle unit);
            bool IsPreSpawned(EntityHandle unit);
            bool GetIsNearDeath(EntityHandle unit);
            IEnumerable<EntityHandle> GetUnitsInCombatZone(EntityHandle combatZone, Team teamId = Team.None, bool includeDead = true, bool excludePreSpawned = false);
            IEnumerable<EntityHandle> GetUnitsOnTeam(Team team);
            int GetCorruption();
            int GetActionCount();
        }
    }
}
