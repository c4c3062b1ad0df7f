// Stand-in for the simulation's UnitCombatDB (not rebuilt here): the units of the world, their
// teams, combat zones, parties and stats, kept as the project's code writes them.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB : UnitCombatDB.IReadonly
    {
        private readonly List<EntityHandle> units = new List<EntityHandle>();
        private readonly Dictionary<(EntityHandle, string), int> stats = new Dictionary<(EntityHandle, string), int>();
        private readonly Dictionary<(EntityHandle, string), object> values = new Dictionary<(EntityHandle, string), object>();
        private readonly Dictionary<EntityHandle, int> aiBehaviorIndices = new Dictionary<EntityHandle, int>();

        private T Get<T>(EntityHandle unit, string name, T fallback = default) => values.TryGetValue((unit, name), out object value) ? (T)value : fallback;
        private void Set<T>(EntityHandle unit, string name, T value) => values[(unit, name)] = value;

        public void AddUnit(EntityHandle unit, Team team)
        {
            units.Add(unit);
            Set(unit, "team", team);
        }

        public void RemoveUnit(EntityHandle unit)
        {
            units.Remove(unit);
            ClearStats(unit);
        }

        public bool GetHasEntity(EntityHandle unit) => units.Contains(unit);
        public IReadOnlyList<EntityHandle> GetUnits() => units;
        public int GetSpawnOrderIndex(EntityHandle unit) => units.IndexOf(unit);
        public Team GetTeam(EntityHandle unit) => Get<Team>(unit, "team");

        /// <summary>
        /// Units in the zone of the given teams (any team for Team.None), in spawn order.
        /// </summary>
        public IEnumerable<EntityHandle> GetUnitsInCombatZone(EntityHandle combatZone, Team teamId = Team.None, bool includeDead = true, bool excludePreSpawned = false)
        {
            var result = new List<EntityHandle>();
            foreach (EntityHandle unit in units)
            {
                if (GetCombatZoneEntityHandle(unit) == combatZone && (teamId == Team.None || (GetTeam(unit) & teamId) != 0)
                    && (includeDead || !GetIsDead(unit)) && !(excludePreSpawned && IsPreSpawned(unit)))
                    result.Add(unit);
            }
            return result;
        }

        public void SetStat(EntityHandle unit, string statDataGuid, int value) => stats[(unit, statDataGuid)] = value;
        public int GetFunctionalStat(EntityHandle unit, string statDataGuid) => stats.TryGetValue((unit, statDataGuid), out int value) ? value : 0;
        public int GetRawStat(EntityHandle unit, string statDataGuid) => GetFunctionalStat(unit, statDataGuid);

        public void SetInitialStats(EntityHandle unit, StatEntryListData statEntries)
        {
            foreach (StatEntryData entry in statEntries.StatEntries)
                SetStat(unit, entry.StatData.Guid, entry.Value);
        }

        public void ClearStats(EntityHandle unit)
        {
            foreach (var key in new List<(EntityHandle, string)>(stats.Keys))
            {
                if (key.Item1 == unit)
                    stats.Remove(key);
            }
        }

        public void SetCurrentAIBehaviorIndex(EntityHandle unit, int index) => aiBehaviorIndices[unit] = index;
        public int GetCurrentAIBehaviorIndex(EntityHandle unit) => aiBehaviorIndices.TryGetValue(unit, out int index) ? index : 0;
        public string GetCurrentAIState(EntityHandle unit) => Get(unit, "aiState", string.Empty);

        public void SetIsDead(EntityHandle unit, bool isDead) => Set(unit, "isDead", isDead);
        public bool GetIsDead(EntityHandle unit) => Get<bool>(unit, "isDead");
        public void SetCombatZoneEntityHandle(EntityHandle unit, EntityHandle combatZone) => Set(unit, "combatZone", combatZone);
        public EntityHandle GetCombatZoneEntityHandle(EntityHandle unit) => Get<EntityHandle>(unit, "combatZone");
        public void SetDirectTargetEntityHandle(EntityHandle unit, EntityHandle target) => Set(unit, "directTarget", target);
        public EntityHandle GetDirectTargetEntityHandle(EntityHandle unit) => Get<EntityHandle>(unit, "directTarget");
        public void SetLastWorldPositionInCombat(EntityHandle unit, FixVec2 position) => Set(unit, "lastPositionInCombat", position);
        public FixVec2 GetLastWorldPositionInCombat(EntityHandle unit) => Get<FixVec2>(unit, "lastPositionInCombat");
        public void SetRadii(EntityHandle unit, Fix targetingRadius, Fix movementRadius)
        {
            Set(unit, "targetingRadius", targetingRadius);
            Set(unit, "movementRadius", movementRadius);
        }
        public Fix GetTargetingRadius(EntityHandle unit) => Get<Fix>(unit, "targetingRadius");
        public Fix GetMovementRadius(EntityHandle unit) => Get<Fix>(unit, "movementRadius");
        public void SetScalingModel(EntityHandle unit, CombatEncounterEnemyScalingModel scalingModel) => Set(unit, "scalingModel", scalingModel);
        public CombatEncounterEnemyScalingModel GetScalingModel(EntityHandle unit) => Get<CombatEncounterEnemyScalingModel>(unit, "scalingModel");
        public void SetChunkLayer(EntityHandle unit, int layer) => Set(unit, "chunkLayer", layer);
        public int GetChunkLayer(EntityHandle unit) => Get<int>(unit, "chunkLayer");
        public void SetGroupSuffixIndex(EntityHandle unit, int index) => Set(unit, "groupSuffixIndex", index);
        public int GetGroupSuffixIndex(EntityHandle unit) => Get<int>(unit, "groupSuffixIndex");
        public void SetIsVillain(EntityHandle unit, bool isVillain) => Set(unit, "isVillain", isVillain);
        public bool GetIsVillain(EntityHandle unit) => Get<bool>(unit, "isVillain");
        public bool GetIsInBossPhaseTransition(EntityHandle unit) => Get<bool>(unit, "isInBossPhaseTransition");
        public bool GetSkipsPauseOnAction(EntityHandle unit) => Get<bool>(unit, "skipsPauseOnAction");
        public void SetWasSpawnedDuringCombat(EntityHandle unit, bool value) => Set(unit, "wasSpawnedDuringCombat", value);
        public void SetIsPreSpawned(EntityHandle unit, bool value) => Set(unit, "isPreSpawned", value);
        public void SetIsInitialWave(EntityHandle unit, bool value) => Set(unit, "isInitialWave", value);
        public void SetIsDespawned(EntityHandle unit, bool value) => Set(unit, "isDespawned", value);
        public void SetHasTriggeredDeathEffects(EntityHandle unit, bool value) => Set(unit, "hasTriggeredDeathEffects", value);
        public void SetHasRespawnOrb(EntityHandle unit, bool value) => Set(unit, "hasRespawnOrb", value);
        public void ClearActionThatCausedDeath(EntityHandle unit) => values.Remove((unit, "actionThatCausedDeath"));
        public void SetMostRecentAttackerHandle(EntityHandle unit, EntityHandle attacker) => Set(unit, "mostRecentAttacker", attacker);

        public void SetPlayer(EntityHandle unit, string playerId, string partyId)
        {
            Set(unit, "playerId", playerId);
            Set(unit, "partyId", partyId);
        }
        public string GetPlayerId(EntityHandle unit) => Get(unit, "playerId", string.Empty);
        public string GetPartyId(EntityHandle unit) => Get(unit, "partyId", string.Empty);

        public EntityHandle GetEntityHandleByPlayerId(string playerId)
        {
            foreach (EntityHandle unit in units)
            {
                if (GetPlayerId(unit) == playerId)
                    return unit;
            }
            return EntityHandle.InvalidEntity;
        }

        public IEnumerable<EntityHandle> GetUnitsInParty(string partyId)
        {
            var result = new List<EntityHandle>();
            foreach (EntityHandle unit in units)
            {
                if (!string.IsNullOrEmpty(partyId) && GetPartyId(unit) == partyId)
                    result.Add(unit);
            }
            return result;
        }

        /// <summary>
        /// The player ids of the unit's party.
        /// </summary>
        public IReadOnlyList<string> GetPartyMembers(EntityHandle unit)
        {
            var result = new List<string>();
            foreach (EntityHandle member in GetUnitsInParty(GetPartyId(unit)))
                result.Add(GetPlayerId(member));
            return result;
        }

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            IReadOnlyList<EntityHandle> GetUnits();
            Team GetTeam(EntityHandle unit);
            int GetFunctionalStat(EntityHandle unit, string statDataGuid);
            int GetRawStat(EntityHandle unit, string statDataGuid);
            int GetCurrentAIBehaviorIndex(EntityHandle unit);
            string GetCurrentAIState(EntityHandle unit);
            bool GetIsDead(EntityHandle unit);
            EntityHandle GetCombatZoneEntityHandle(EntityHandle unit);
            CombatEncounterEnemyScalingModel GetScalingModel(EntityHandle unit);
            bool GetIsVillain(EntityHandle unit);
            string GetPlayerId(EntityHandle unit);
            string GetPartyId(EntityHandle unit);
            EntityHandle GetEntityHandleByPlayerId(string playerId);
            IEnumerable<EntityHandle> GetUnitsInParty(string partyId);
            IReadOnlyList<string> GetPartyMembers(EntityHandle unit);
        }
    }
}
