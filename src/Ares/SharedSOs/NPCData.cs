/*
 * Describes an NPC by display name and a list of friendship levels, each giving a level number,
 * the points needed to finish it and an optional player record variable for level-up. Lookups scan
 * the list in order and match on the stored level number, not on the list position.
 */
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class NpcData : BaseData
    {
        [SerializeField]
        private string displayName = string.Empty;
        [SerializeField]
        private List<FriendshipLevelData> levelData = new();

        public IReadOnlyList<FriendshipLevelData> LevelData => levelData;
        public string DisplayName => displayName;

        /// <summary>
        /// Returns the point cost of the first entry whose level number equals level, or 0 when
        /// none matches; with entries for levels 1 and 2 costing 100 and 150, asking for 2 gives
        /// 150 and asking for 3 gives 0.
        /// </summary>
        public int GetFriendshipPointsRequiredToCompleteLevel(int level)
        {
            foreach (var levelDatum in levelData)
            {
                if (levelDatum.GetLevelValue() == level)
                {
                    return levelDatum.GetFriendshipPointsRequiredToComplete();
                }
            }

            return 0;
        }

        public PlayerRecordVariableData GetPlayerRecordToFireOnLevelUp(int level)
        {
            foreach (var levelDatum in levelData)
            {
                if (levelDatum.GetLevelValue() == level)
                {
                    return levelDatum.GetPlayerRecordToFireOnLevelUp();
                }
            }

            return null;
        }

        public int GetMaxLevel()
        {
            // Starting at 0 means an empty list, or one holding only negative level numbers,
            // reports a maximum of 0.
            int maxLevel = 0;
            foreach (var levelDatum in levelData)
            {
                maxLevel = System.Math.Max(maxLevel, levelDatum.GetLevelValue());
            }

            return maxLevel;
        }
    }

    [System.Serializable]
    public sealed class FriendshipLevelData
    {
        [SerializeField]
        private int levelValue;
        [SerializeField]
        private int friendshipPointsRequiredToComplete = 100;
        [SerializeField]
        private PlayerRecordVariableData playerRecordToFireOnLevelUp;

        public int GetLevelValue()
        {
            return levelValue;
        }

        public int GetFriendshipPointsRequiredToComplete()
        {
            return friendshipPointsRequiredToComplete;
        }

        public PlayerRecordVariableData GetPlayerRecordToFireOnLevelUp()
        {
            return playerRecordToFireOnLevelUp;
        }
    }
}
