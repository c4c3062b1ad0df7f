// Stand-in for the simulation's UnitCombatDB (continued; not rebuilt here): what the world server
// and its save and load helpers keep on player units: who plays them, their party, first-time loot,
// extra lives, analytics times and the battle's start, as the project's code writes them.
using System;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's stat entry of a unit.
    /// </summary>
    public sealed class StatEntryState : StatEntryState.IReadonly
    {
        public interface IReadonly
        {
            string StatDataGuid { get; }
            int StatValue { get; }
        }

        public StatEntryState(string statDataGuid, int statValue)
        {
            StatDataGuid = statDataGuid;
            StatValue = statValue;
        }

        public string StatDataGuid { get; }
        public int StatValue { get; }
    }

    /// <summary>
    /// Stand-in for the simulation's state of a unit: its stats.
    /// </summary>
    public sealed class UnitState : UnitState.IReadonly
    {
        public interface IReadonly
        {
            UnitStats StatsRo { get; }
        }

        public UnitStats StatsRo { get; }

        public UnitState(UnitStats stats)
        {
            StatsRo = stats;
        }
    }

    /// <summary>
    /// Stand-in for the simulation's stats of a unit: every stat set on it is a core stat.
    /// </summary>
    public sealed class UnitStats
    {
        private readonly IEnumerable<(string statDataGuid, int value)> stats;

        public UnitStats(IEnumerable<(string statDataGuid, int value)> stats)
        {
            this.stats = stats;
        }

        public void GetCoreStatEntries(List<StatEntryState.IReadonly> result)
        {
            foreach (var (statDataGuid, value) in stats)
                result.Add(new StatEntryState(statDataGuid, value));
        }
    }

    public sealed partial class UnitCombatDB
    {
        private int lifePoints;
        private long battleStartTimeSecs;
        private bool isBattleStartTimeActive;

        /// <summary>
        /// The unit's stats in the order of their guids.
        /// </summary>
        public IEnumerable<(string statDataGuid, int value)> GetStats(EntityHandle unit)
        {
            var unitStats = new List<(string, int)>();
            foreach (var entry in stats)
            {
                if (entry.Key.Item1 == unit)
                    unitStats.Add((entry.Key.Item2, entry.Value));
            }
            unitStats.Sort((a, b) => string.CompareOrdinal(a.Item1, b.Item1));
            return unitStats;
        }

        public bool TryGetUnitStateRo(EntityHandle unit, out UnitState.IReadonly unitState)
        {
            unitState = GetHasEntity(unit) ? new UnitState(new UnitStats(GetStats(unit))) : null;
            return unitState != null;
        }

        public void SetDisplayName(EntityHandle unit, string displayName) => Set(unit, "displayName", displayName);

        public void SetPlayerIdCharacterId(EntityHandle unit, string playerId, string characterId)
        {
            Set(unit, "playerId", playerId);
            Set(unit, "characterId", characterId);
        }

        public void SetIsCheater(EntityHandle unit, bool isCheater) => Set(unit, "isCheater", isCheater);
        public void SetIsUnitSuspended(EntityHandle unit, bool isSuspended) => Set(unit, "isSuspended", isSuspended);

        public void AddFirstTimeLoot(EntityHandle unit, string lootTableDataId)
        {
            var loots = new List<string>(GetFirstTimeLootsRo(unit)) { lootTableDataId };
            Set<IReadOnlyList<string>>(unit, "firstTimeLoots", loots);
        }

        public IReadOnlyList<string> GetFirstTimeLootsRo(EntityHandle unit) => Get<IReadOnlyList<string>>(unit, "firstTimeLoots", Array.Empty<string>());

        public void AddUnitExtraLives(EntityHandle unit, int extraLives) => Set(unit, "extraLives", Get<int>(unit, "extraLives") + extraLives);

        /// <summary>
        /// The extra lives of every player unit together.
        /// </summary>
        public int GetPartyExtraLives()
        {
            int extraLives = 0;
            foreach (EntityHandle unit in units)
                extraLives += Get<int>(unit, "extraLives");
            return extraLives;
        }

        public void SetLifePoints(int setLifePoints) => lifePoints = setLifePoints;

        public void SetPlayerParty(EntityHandle unit, string partyId, string partyLeaderPlayerId, IReadOnlyList<string> partyPlayerIds)
        {
            Set(unit, "partyId", partyId);
            Set(unit, "partyLeaderId", partyLeaderPlayerId);
        }

        public string GetPartyLeaderId(EntityHandle unit) => Get(unit, "partyLeaderId", string.Empty);

        public bool IsPartyLeader(EntityHandle unit) => !string.IsNullOrEmpty(GetPlayerId(unit)) && GetPlayerId(unit).Equals(GetPartyLeaderId(unit), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The time the current level had run before this session, and when this session's run of
        /// it started; a unit with no start time needs one.
        /// </summary>
        public void ResetAnalyticsLevelDuration(EntityHandle unit, long savedDurationSeconds, long runningStartTimeSecs)
        {
            Set(unit, "analyticsLevelSavedDuration", savedDurationSeconds);
            Set(unit, "analyticsLevelRunningStart", runningStartTimeSecs);
        }

        public bool IsAnalyticsLevelRunningStartResetRequired(EntityHandle unit) => Get<long>(unit, "analyticsLevelRunningStart") == 0;
        public long GetAnalyticsLevelSavedDurationSeconds(EntityHandle unit) => Get<long>(unit, "analyticsLevelSavedDuration");

        public long GetAnalyticsSecondsSinceLevelRunningStartTime(EntityHandle unit) =>
            IsAnalyticsLevelRunningStartResetRequired(unit) ? 0 : ReplaySystem.SystemTime.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - Get<long>(unit, "analyticsLevelRunningStart");

        public void SetBattleStartTime(long unixTimeSecs)
        {
            battleStartTimeSecs = unixTimeSecs;
            isBattleStartTimeActive = true;
        }

        public bool IsBattleStartTimeActive() => isBattleStartTimeActive;

        /// <summary>
        /// The battle goes on from a save game as long as it had run when saved.
        /// </summary>
        public void SetBattleStartTimeFromSaveGame(long saveGameTimeSecs, long currentTimeSecs) => battleStartTimeSecs += currentTimeSecs - saveGameTimeSecs;

        public partial interface IReadonly
        {
            bool TryGetUnitStateRo(EntityHandle unit, out UnitState.IReadonly unitState);
            IReadOnlyList<string> GetFirstTimeLootsRo(EntityHandle unit);
            string GetPartyLeaderId(EntityHandle unit);
            bool IsPartyLeader(EntityHandle unit);
            bool IsAnalyticsLevelRunningStartResetRequired(EntityHandle unit);
            long GetAnalyticsLevelSavedDurationSeconds(EntityHandle unit);
            long GetAnalyticsSecondsSinceLevelRunningStartTime(EntityHandle unit);
        }
    }
}
