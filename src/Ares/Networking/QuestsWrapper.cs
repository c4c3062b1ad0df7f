/*
 * Quest save data serialized with Newtonsoft under short JSON keys: each quest's progress per
 * sub-objective, tracked and dirty quest ids, pending rewards and loot-pack rewards. QuestsWrapper
 * is the top-level blob and carries a version through IPlayerSaveJsonBlob. The JsonProperty names,
 * not the field names, are what get written, so changing a key changes the saved format and breaks
 * reading older data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    [Serializable]
    public sealed class QuestRewardLootPack
    {
        /// <summary>
        /// Serialized as "lev" and "id"; the parameterless constructor lets the serializer build an
        /// instance before filling fields.
        /// </summary>
        [JsonProperty("lev")]
        public int lootLevel;
        [JsonProperty("id")]
        public string dataId = "";

        public QuestRewardLootPack()
        {
        }

        public QuestRewardLootPack(string setDataId, int setLootLevel)
        {
            dataId = setDataId;
            lootLevel = setLootLevel;
        }
    }

    [Serializable]
    public sealed class QuestRewardLootPackWrapper : IInventoryItemWrapper
    {
        [JsonProperty("ltp")]
        public QuestRewardLootPack[] lootPacks = new QuestRewardLootPack[0];

        /// <summary>
        /// IsEmpty guards the two getters below, so an empty pack list never indexes lootPacks[0].
        /// </summary>
        public bool                 IsEmpty()
        {
            return lootPacks.Length == 0;
        }

        /// <summary>
        /// Only the first pack is reported; an empty list gives string.Empty.
        /// </summary>
        public string               GetFirstDataId()
        {
            return IsEmpty() == false ? lootPacks[0].dataId : string.Empty;
        }

        /// <summary>
        /// An empty list gives level 1, not 0, as the fallback level.
        /// </summary>
        public int                  GetFirstItemLevel()
        {
            return IsEmpty() == false ? lootPacks[0].lootLevel : 1;
        }

        public EntityType           GetEntityType()
        {
            return EntityType.QuestRewardLootPack;
        }
    }

    [Serializable]
    public sealed class PendingQuestReward
    {
        /// <summary>
        /// How many times granting this reward has failed, kept alongside the quest and cosmetic
        /// GUIDs it refers to.
        /// </summary>
        [JsonProperty("ngf")]
        public int    numGrantFailures;
        [JsonProperty("qdg")]
        public string questDataGuid = string.Empty;
        [JsonProperty("cdg")]
        public string cosmeticDataGuid = string.Empty;

        public PendingQuestReward()
        {
        }

        public PendingQuestReward(string setQuestDataGuid, string setCosmeticDataGuid, int setNumGrantFailures)
        {
            questDataGuid       = setQuestDataGuid;
            cosmeticDataGuid    = setCosmeticDataGuid;
            numGrantFailures    = setNumGrantFailures;
        }
    }

    [Serializable]
    public sealed class QuestSubObjectiveProgress
    {
        [JsonProperty("id")]
        public string subObjectiveId = "";
        [JsonProperty("pgr")]
        public int    progress;

        public QuestSubObjectiveProgress()
        {
        }

        public QuestSubObjectiveProgress(string setSubObjectiveId, int setProgress)
        {
            subObjectiveId  = setSubObjectiveId;
            progress        = setProgress;
        }
    }

    [Serializable]
    public sealed class Quest
    {
        [JsonProperty("id")]
        public string                       dataId = "";
        [JsonProperty("sub")]
        public List<QuestSubObjectiveProgress> subObjectiveProgress = new List<QuestSubObjectiveProgress>();

        public Quest()
        {
        }

        /// <summary>
        /// The list is copied into a new List, so later adds or removes on the caller's list do not
        /// reach this quest, but the progress objects inside are shared.
        /// </summary>
        public Quest(string setDataId, List<QuestSubObjectiveProgress> setSubObjectiveProgress)
        {
            dataId                  = setDataId;
            subObjectiveProgress    = new List<QuestSubObjectiveProgress>(setSubObjectiveProgress);
        }
    }

    public class QuestsWrapper : IPlayerSaveJsonBlob
    {
		[JsonProperty("ver")]
		public int    version;
        [JsonProperty("dai")]
        public int    dailyQuestDayLastRefreshed;
        /// <summary>
        /// Counter stored under "qas"; note the constructor takes its value as the last argument,
        /// after the arrays.
        /// </summary>
        [JsonProperty("qas")]
        public int    questActiveStateChangeCounter;
        [JsonProperty("qst")]
        public Quest[] quests = new Quest[0];
        [JsonProperty("trk")]
        public string[] trackedQuests = new string[0];
        /// <summary>
        /// Quest ids kept under "drt", separate from the tracked list under "trk".
        /// </summary>
        [JsonProperty("drt")]
        public string[] dirtyQuests = new string[0];
        [JsonProperty("pqr")]
        public PendingQuestReward[] pendingQuestRewards = new PendingQuestReward[0];

        public QuestsWrapper()
        {
        }

        /// <summary>
        /// Unlike Quest, the arrays are stored as given, not copied, so the caller and this wrapper
        /// share them.
        /// </summary>
        public QuestsWrapper(int setVersion, int setDailyQuestDayLastRefreshed, Quest[] setQuests, string[] setTrackedQuests, string[] setDirtyQuests, PendingQuestReward[] setPendingQuestRewards, int setQuestActiveStatechangeCounter)
        {
            version                 = setVersion;
            dailyQuestDayLastRefreshed = setDailyQuestDayLastRefreshed;
            quests                  = setQuests;
            trackedQuests           = setTrackedQuests;
            dirtyQuests             = setDirtyQuests;
            pendingQuestRewards     = setPendingQuestRewards;
            questActiveStateChangeCounter     = setQuestActiveStatechangeCounter;
        }

        /// <summary>
        /// Version maps straight onto the serialized "ver" field; OriginalVersion has no
        /// JsonProperty key and only holds a value while in memory.
        /// </summary>
        public int Version { get => version; set => version = value; }
        public int? OriginalVersion { get; set; }
    }
}
