// Stand-in for the simulation engine's unit combat database (not rebuilt here): the reads of the
// action-graph nodes. It holds a unit once a stat of it is written; what nothing here writes (life,
// combat zones, teams, locks, the run's counters) reads as for a unit with none.
using System.Collections.Generic;
using System.Linq;

namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB
    {
        public bool GetDirectTargetIsLocked(EntityHandle unit) => false;

        public bool GetInvulnerable(EntityHandle unit) => false;

        public bool IsPreSpawned(EntityHandle unit) => false;

        public bool GetIsNearDeath(EntityHandle unit) => false;

        public IEnumerable<EntityHandle> GetUnitsInCombatZone(EntityHandle combatZone, Team teamId = Team.None) => Enumerable.Empty<EntityHandle>();

        public IEnumerable<EntityHandle> GetUnitsOnTeam(Team team) => Enumerable.Empty<EntityHandle>();

        public int GetCorruption() => 0;

        public int GetActionCount() => 0;

        public partial interface IReadonly
        {
            EntityHandle GetDirectTargetEntityHandle(EntityHandle unit);
            bool GetDirectTargetIsLocked(EntityHandle unit);
            bool GetInvulnerable(EntityHandle unit);
            bool IsPreSpawned(EntityHandle unit);
            bool GetIsNearDeath(EntityHandle unit);
            IEnumerable<EntityHandle> GetUnitsInCombatZone(EntityHandle combatZone, Team teamId = Team.None);
            IEnumerable<EntityHandle> GetUnitsOnTeam(Team team);
            int GetCorruption();
            int GetActionCount();
        }
    }
}
