// Stand-in for the simulation's QuestDB (not rebuilt here): each player unit's active quests and
// their progress, tracked and dirty quests, pending quest rewards and daily-quest day, kept as the
// project's code writes them.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's progress of one sub-objective of a quest.
    /// </summary>
    public sealed class QuestSubObjectiveProgress
    {
        private readonly string id;
        private int absoluteProgress;

        public QuestSubObjectiveProgress(string setId)
        {
            id = setId;
        }

        public string GetId() => id;
        public int GetAbsoluteProgress() => absoluteProgress;
        public void SetAbsoluteProgress(int progress) => absoluteProgress = progress;
    }

    /// <summary>
    /// Stand-in for the simulation's state of one active quest: its sub-objectives' progress.
    /// </summary>
    public sealed class QuestState
    {
        private readonly List<QuestSubObjectiveProgress> subObjectiveProgress = new List<QuestSubObjectiveProgress>();

        public IEnumerable<QuestSubObjectiveProgress> GetAllSubObjectiveProgress() => subObjectiveProgress;

        public void SetSubObjectiveProgress(string subObjectiveId, int progress)
        {
            QuestSubObjectiveProgress found = subObjectiveProgress.Find(p => p.GetId() == subObjectiveId);
            if (found == null)
                subObjectiveProgress.Add(found = new QuestSubObjectiveProgress(subObjectiveId));
            found.SetAbsoluteProgress(progress);
        }
    }

    public sealed partial class QuestDB : QuestDB.IReadonly
    {
        private sealed class UnitQuests
        {
            public readonly Dictionary<string, QuestState> activeQuests = new Dictionary<string, QuestState>();
            public readonly List<string> trackedQuests = new List<string>();
            public readonly List<string> dirtyQuests = new List<string>();
            public readonly List<PendingQuestReward> pendingRewards = new List<PendingQuestReward>();
            public int dailyQuestDayLastRefreshed = -1;
            public int questActiveStateChangeCounter;
            public bool shouldEvalQuestChanges;
        }

        private readonly Dictionary<EntityHandle, UnitQuests> units = new Dictionary<EntityHandle, UnitQuests>();

        private UnitQuests For(EntityHandle unit)
        {
            if (!units.TryGetValue(unit, out UnitQuests quests))
                units.Add(unit, quests = new UnitQuests());
            return quests;
        }

        private UnitQuests Read(EntityHandle unit) => units.TryGetValue(unit, out UnitQuests quests) ? quests : new UnitQuests();

        public void RegisterEntity(EntityHandle unit) => For(unit);
        public bool GetHasEntity(EntityHandle unit) => units.ContainsKey(unit);

        public bool IsQuestActive(EntityHandle unit, string questDataGuid) => Read(unit).activeQuests.ContainsKey(questDataGuid);

        public void StartQuest(EntityHandle unit, string questDataGuid)
        {
            For(unit).activeQuests[questDataGuid] = new QuestState();
            For(unit).questActiveStateChangeCounter++;
        }

        public QuestState FindQuestState(EntityHandle unit, string questDataGuid) => Read(unit).activeQuests.TryGetValue(questDataGuid, out QuestState state) ? state : null;
        public void GetActiveQuests(EntityHandle unit, List<string> result) => result.AddRange(Read(unit).activeQuests.Keys);

        public void AddTrackedQuest(EntityHandle unit, string questDataGuid, QuestType questType)
        {
            if (!For(unit).trackedQuests.Contains(questDataGuid))
                For(unit).trackedQuests.Add(questDataGuid);
        }

        public void GetAllTrackedQuests(EntityHandle unit, List<string> result) => result.AddRange(Read(unit).trackedQuests);

        public void SetQuestIsDirty(EntityHandle unit, string questDataGuid)
        {
            if (!For(unit).dirtyQuests.Contains(questDataGuid))
                For(unit).dirtyQuests.Add(questDataGuid);
        }

        public void GetAllDirtyQuests(EntityHandle unit, List<string> result) => result.AddRange(Read(unit).dirtyQuests);

        public void AddPendingQuestReward(EntityHandle unit, string questDataGuid, string cosmeticDataGuid, int numGrantFailures) =>
            For(unit).pendingRewards.Add(new PendingQuestReward(questDataGuid, cosmeticDataGuid, numGrantFailures));

        public IReadOnlyList<PendingQuestReward.IReadonly> GetPendingQuestRewards(EntityHandle unit) => Read(unit).pendingRewards;

        public void RemovePendingQuestReward(EntityHandle unit, string transactionGuid) => For(unit).pendingRewards.RemoveAll(reward => reward.GetTransactionGuid() == transactionGuid);

        public void IncrementPendingQuestRewardGrantFailures(EntityHandle unit, string transactionGuid) => For(unit).pendingRewards.Find(reward => reward.GetTransactionGuid() == transactionGuid)?.IncrementNumGrantFailures();

        public void SetDailyQuestDayLastRefreshed(EntityHandle unit, int day) => For(unit).dailyQuestDayLastRefreshed = day;
        public int GetDailyQuestDayLastRefreshed(EntityHandle unit) => Read(unit).dailyQuestDayLastRefreshed;
        public void SetQuestActiveStateChangeCounter(EntityHandle unit, int counter) => For(unit).questActiveStateChangeCounter = counter;
        public int GetQuestActiveStateChangeCounter(EntityHandle unit) => Read(unit).questActiveStateChangeCounter;
        public void SetShouldEvalQuestChanges(EntityHandle unit) => For(unit).shouldEvalQuestChanges = true;

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            bool IsQuestActive(EntityHandle unit, string questDataGuid);
            QuestState FindQuestState(EntityHandle unit, string questDataGuid);
            void GetActiveQuests(EntityHandle unit, List<string> result);
            void GetAllTrackedQuests(EntityHandle unit, List<string> result);
            void GetAllDirtyQuests(EntityHandle unit, List<string> result);
            IReadOnlyList<PendingQuestReward.IReadonly> GetPendingQuestRewards(EntityHandle unit);
            int GetDailyQuestDayLastRefreshed(EntityHandle unit);
            int GetQuestActiveStateChangeCounter(EntityHandle unit);
        }
    }
}
