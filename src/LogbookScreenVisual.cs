using System.Collections.Generic;
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The logbook's visual: one tab shown at a time.
    /// </summary>
    public sealed class LogbookScreenVisual : BaseScreenVisual
    {
        public const string ResourceName = nameof(LogbookScreenVisual);

        public enum Tab
        {
            VictoryBoard,
            Season,
            Collection,
            Leaderboard,
        }

        [SerializeField] private GameObject victoryBoardTab;
        [SerializeField] private GameObject seasonTab;
        [SerializeField] private GameObject collectionTab;
        [SerializeField] private GameObject leaderboardTab;
        [SerializeField] private List<LeaderboardEntryUI> leaderboardEntries = new List<LeaderboardEntryUI>();

        public override string GetResourceName() => ResourceName;

        public void SetNextTab(Tab tab)
        {
            victoryBoardTab.SetActive(tab == Tab.VictoryBoard);
            seasonTab.SetActive(tab == Tab.Season);
            collectionTab.SetActive(tab == Tab.Collection);
            leaderboardTab.SetActive(tab == Tab.Leaderboard);
        }

        public void InitializeLeaderboardEntries()
        {
            foreach (LeaderboardEntryUI entry in leaderboardEntries)
            {
                entry.Initialize();
            }
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            return false;
        }
    }
}
