/*
 * Describes one NPC dialogue event as data: the NPC that starts it, the player record variable
 * that marks it seen, when it may run, what it plays and what it grants. Gating is split into
 * conditions and prohibitions, each given both as player record conditions and as other dialogue
 * events, so events can refer to one another. The ink JSON asset and knot name select the content,
 * and record updates plus an optional loot table describe its results; priority, repeat and
 * auto-trigger settings are only stored here and none is evaluated in this class.
 */
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class NpcDialogueEventData : BaseData
    {
        [SerializeField]
        private bool removeFromPool;
        /// <summary>
        /// Inverted from removeFromPool, so a newly created event, with the default false, counts
        /// as valid until removeFromPool is set.
        /// </summary>
        public bool IsValid => !removeFromPool;
        [SerializeField]
        private NpcDialogueData activatingNPC;
        public NpcDialogueData ActivatingNPC => activatingNPC;
        [SerializeField]
        [AssertNotNull]
        private PlayerRecordVariableData eventSeenRecordVariable;
        public PlayerRecordVariableData EventSeenPlayerRecord => eventSeenRecordVariable;
        
        [SerializeField]
        private string devName = string.Empty;
        public string DevName => devName;
        [SerializeField]
        [TextArea(3, 10)]
        private string devDescription = string.Empty;
        public string DevDescription => devDescription;
        [SerializeField]
        private List<PlayerRecordCondition> recordConditions = new();
        public List<PlayerRecordCondition> PlayerRecordConditions => recordConditions;
        [SerializeField]
        private List<NpcDialogueEventData> previousDialogConditions = new();
        public List<NpcDialogueEventData> PreviousDialogConditions => previousDialogConditions;
        [SerializeField]
        private List<PlayerRecordCondition> recordProhibitions = new();
        public List<PlayerRecordCondition> PlayerRecordProhibitions => recordProhibitions;
        [SerializeField]
        private List<NpcDialogueEventData> previousDialogProhibitions = new();
        public List<NpcDialogueEventData> PreviousDialogProhibitions => previousDialogProhibitions;
        [SerializeField]
        [Tooltip("0 is lowest priority.")]
        private int priority;
        public int Priority => priority;
        
        [SerializeField]
        private bool showInteractionIconOverhead;
        public bool ShowInteractionIconOverhead => showInteractionIconOverhead;
        [SerializeField]
        private bool canRepeat;
        public bool CanRepeat => canRepeat;
        [SerializeField]
        private AssetReference inkJSONFile;
        public AssetReference InkJSONFile => inkJSONFile;
        [SerializeField]
        private string inkKnot = string.Empty;
        public string InkKnot => inkKnot;
        [SerializeField]
        private List<PlayerRecordVariableData> recordUpdates = new();
        public List<PlayerRecordVariableData> PlayerRecordUpdates => recordUpdates;
        [SerializeField]
        private LootTableData completionLootTableDropReward;
        public LootTableData CompletionLootTableDropReward => completionLootTableDropReward;
        
        [SerializeField]
        private bool autoTrigger;
        public bool AutoTrigger => autoTrigger;

        /// <summary>
        /// A separate flag from autoTrigger; this class never combines the two.
        /// </summary>
        [SerializeField]
        private bool onlyAutoTriggerInHub;
        public bool OnlyAutoTriggerInHub => onlyAutoTriggerInHub;
    }
}
