using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

    /// <summary>
    /// Designer-authored quest record. Getters expose serialized fields without copying, so callers
    /// receive the live lists and can mutate the asset's data.
    /// </summary>
    [LocTable("SoQuestDataStringTable")]
    public sealed class QuestData : BaseData, INameable, IAssetAddressIcon {
        /// <summary>
        /// A null display name is returned as an empty string, so callers never need a null check
        /// on the key.
        /// </summary>
        public string NameKey => displayName ?? string.Empty;
        public string DebugName => $"QuestData-{name} ({NameKey} {Guid})";

        public bool HideDisplayName => hideDisplayName;
        public QuestType QuestType => questType;
        public bool Seasonal => seasonal;
        public bool UseObjectiveTextIfPassive => useObjectiveTextIfPassive;
        public SharedDataLoader.UnityEngine.AssetReference InkJSON => inkJSON;
        /// <summary>
        /// The icon address is the runtime key only when that key is a string. A missing reference
        /// or a non-string key yields an empty string.
        /// </summary>
        public string AssetAddressIcon => milestoneIcon?.RuntimeKey as string ?? string.Empty;
        /// <summary>
        /// Follows the same rule as the milestone icon: an empty string unless the runtime key is a
        /// string.
        /// </summary>
        public string AssetAddressVictoryBoardIcon => victoryBoardIcon?.RuntimeKey as string ?? string.Empty;
        public string DescriptionTextKnot => descriptionTextKnot;
        public string CompletionTextKnot => completionTextKnot;
        public string TurnInObjectiveText => turnInObjectiveText;
        public bool ShowTurnInAsObjective => showTurnInAsObjective;
        public string ShortDescriptionText => shortDescriptionText;
        public string QuestLogDescriptionText => questLogDescriptionText;
        public string UnlockRequirementsText => unlockRequirementsText;
        /// <summary>
        /// Exposed read-only, unlike most lists here. The underlying list can still change through
        /// the serialized field.
        /// </summary>
        public IReadOnlyList<PlayerRecordConditionalText> ConditionalUnlockRequirementsText => conditionalUnlockRequirementsText;
        public string PreObjectiveText => preObjectiveText;
        public string TooltipTextOverride => tooltipTextOverride;
        public int Level => level;
        public QuestFmvType QuestFmvType => questFmvType;
        /// <summary>
        /// This returns the serialized list itself. Its order is the order objectives appear in the
        /// quest UI and notifications.
        /// </summary>
        public List<QuestObjectiveData> Objectives => objectives;
        public AbilityData AssociatedAbilityData => associatedAbilityData;

        public QuestAbilityType QuestAbilityType => questAbilityType;

        public InteractableData InteractableGiver => interactableGiver;
        public InteractableData InteractableEndpoint => interactableEndpoint;
        public QuestSubObjectiveMapChoiceTowardsObjectiveData GiverMapChoiceData => giverMapChoiceData;
        public QuestSubObjectiveMapChoiceTowardsObjectiveData EndpointMapChoiceData => endpointMapChoiceData;

        public List<QuestUnlockCondition> UnhideConditions => unhideConditions;
        public List<QuestUnlockCondition> UnlockConditions => unlockConditions;
        public List<QuestUnlockCondition> ProhibitionConditions => prohibitionConditions;

        public List<PlayerRecordVariableData> AcceptancePlayerRecords => acceptancePlayerRecords;
        public List<PlayerRecordVariableData> CompletionPlayerRecords => completionPlayerRecords;
        public List<PlayerRecordVariableData> SecondaryCompletionPlayerRecords => secondaryCompletionPlayerRecords;

        public List<QuestCompletionItemReward> CompletionItemRewards => completionItemRewards;
        public List<PlayerRecordVariableData> FailurePlayerRecords => failurePlayerRecords;
        public QuestXPGoldRewardData XpGoldRewardData => xpGoldRewardData;
        /// <summary>
        /// With no reward data assigned, every XP and gold reward reads as zero rather than
        /// throwing.
        /// </summary>
        public int CompletionXPReward => xpGoldRewardData?.CompletionXPReward ?? 0;
        public long CompletionGoldReward => xpGoldRewardData?.CompletionGoldReward ?? 0;
        public long CompletionRunGoldReward => xpGoldRewardData?.CompletionRunGoldReward ?? 0;
        public long CompletionTrinketGoldReward => xpGoldRewardData?.CompletionTrinketGoldReward ?? 0;
        public QuestFriendshipRewardData FriendshipRewardData => friendshipRewardData;

        public LootTableData CompletionLootTableDropReward => completionLootTableDropReward;

        public IReadOnlyList<AbilityData> UnlockedAbilityRewards => unlockedAbilityRewards;
        public IReadOnlyList<EquipmentData> UnlockedItemRewards => unlockedItemRewards;
        public string RewardsLockedText => rewardsLockedText;
        public IReadOnlyList<CosmeticData> CosmeticRewards => cosmeticRewards;

        /// <summary>
        /// The draft reward is optional. Returns false, with a null value, when none is assigned.
        /// </summary>
        public bool TryGetItemDraftReward(out ItemDraftData value)
        {
            value = itemDraftReward;
            return value != null;
        }

        public IReadOnlyList<StatusEffectData> StatusEffectsToApplyOnAcceptance => statusEffectsToApplyOnAcceptance;

        public bool AutoComplete => autoComplete;
        public bool Repeatable => repeatable;
        public bool PassiveQuestUsesStandardTurnInFlow => passiveQuestUsesStandardTurnInFlow;
        public bool ShowHiddenIfNoProgress => showHiddenIfNoProgress;
        public bool HideIfLocked => hideIfLocked;
        public bool HideIfCompleted => hideIfCompleted;
        public QuestNotificationLevel NotificationLevel => notificationLevel;
        /// <summary>
        /// Derived from the quest type only, so changing the type changes these flags with no
        /// separate field to keep in sync.
        /// </summary>
        public bool RunOnly => QuestType == QuestType.RunOnly;
        /// <summary>
        /// Season achievements, tasks and dailies count as passive. Any other type, including
        /// RunOnly, is not passive.
        /// </summary>
        public bool Passive =>
            QuestType == QuestType.Season_Achievement ||
            QuestType == QuestType.Task ||
            QuestType == QuestType.Daily;

        public bool Daily => QuestType == QuestType.Daily;

        /// <summary>
        /// Linear search across every objective's sub-objectives, in list order. The first
        /// sub-objective whose Id matches wins, so duplicate ids across objectives shadow later
        /// ones. Returns false with a null result when nothing matches or there are no objectives.
        /// </summary>
        public bool TryGetSubObjectiveDataWithId(string id, out QuestSubObjectiveData subObjectiveData)
        {
            foreach (var obj in objectives)
            {
                foreach (var subObj in obj.SubObjectives)
                {
                    // Compared with string equality, so the match is ordinal and case-sensitive.
                    if (subObj.Id == id)
                    {
                        subObjectiveData = subObj;
                        return true;
                    }
                }
            }

            subObjectiveData = null;
            return false;
        }

        public PlayerRecordVariableData ActivePlayerRecord => activePlayerRecord;
        public bool Untrackable => untrackable;
        public bool ForceTrack => forceTrack;
        public bool IgnoreAutoAccept => ignoreAutoAccept;

        /// <summary>
        /// A run quest's party must hold at least one class in this list or one trinket in the
        /// trinket list. The two lists are read together as an OR.
        /// </summary>
        public IReadOnlyList<CharacterClassData> RunQuestCharacterClassRequirement => runQuestCharacterClassRequirement;

        public IReadOnlyList<TrinketData> RunQuestTrinketRequirement => runQuestTrinketRequirement;
        
        public QuestAchievementData QuestAchievementData => questAchievementData;

        [SerializeField, Localize(false)] private string displayName = String.Empty; // This is the name that will show up in the quest journal UI
        [SerializeField] private bool hideDisplayName;
        [SerializeField] private QuestType questType;

        [SerializeField] private string descriptionTextKnot = String.Empty; // This is the description of the quest, which will show up on the turn-in UI
        [SerializeField] private string completionTextKnot = String.Empty; // This is the completion text, which will show up on the turn-in UI
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name loading into this
        /// field. Removing it would blank existing assets.
        /// </summary>
        [SerializeField, Localize(false), FormerlySerializedAs("turnInText")] private string turnInObjectiveText = String.Empty; // This is the text that is shown as the required objective in the quest journal UI
        [SerializeField, Localize(false)] private string shortDescriptionText = String.Empty; // This is the text that is shown as the required objective in the notification UI when a quest has new stuff
        [SerializeField, Localize(false)] private string questLogDescriptionText = String.Empty; // This is the text that is shown in the quest log for the main description.
        [SerializeField, Localize(false)] private string unlockRequirementsText = String.Empty; // This is the text that is shown as the unlock requirements in the quest journal UI
        [SerializeField] private List<PlayerRecordConditionalText> conditionalUnlockRequirementsText = new();
        [SerializeField, Localize(false)] private string preObjectiveText = String.Empty; // This is the text that is shown above the objectives in journal, notification, quest tracking and quest web with color depending on whether or not it's complete
        [SerializeField, Localize(false)] private string tooltipTextOverride = String.Empty; // This is the text that is shown as quest description in the quest journal UI
        [SerializeField] private bool useObjectiveTextIfPassive;
        [SerializeField] private SharedDataLoader.UnityEngine.AssetReference inkJSON;
        [SerializeField] private SharedDataLoader.UnityEngine.AssetReferenceSprite milestoneIcon; // This icon is shown for milestones
        [SerializeField] private SharedDataLoader.UnityEngine.AssetReferenceSprite victoryBoardIcon; // This icon is exclusively shown for victory board items
        [SerializeField] private bool showTurnInAsObjective = false; // Whether we should show "TurnInText" as the final objective in the quest journal UI
        [SerializeField] private int level;

        /// <summary>
        /// Defaults to no FMV, so new assets play nothing unless set.
        /// </summary>
        [SerializeField] private QuestFmvType questFmvType = LansaLix.Ares.QuestFmvType.None;

        [SerializeField] private List<QuestObjectiveData> objectives = new(); // List of objectives the player has to complete to complete the quest, the order in the list will determine in what order the objectives are shown in the quest UI/Notification

        [SerializeField] private AbilityData associatedAbilityData;
        [SerializeField] private QuestAbilityType questAbilityType;

        [Header("Giver & Endpoint")]
        [SerializeField] private InteractableData interactableGiver;// data about what object gives the quest and on what maps
        /// <summary>
        /// The endpoint is asserted non-null, while the giver may be left empty.
        /// </summary>
        [SerializeField, AssertNotNull] private InteractableData interactableEndpoint; // data about what object is the endpoint of the quest and on what maps
        [Header("Give & Endpoint Map Choice Data")]
        [SerializeField] private QuestSubObjectiveMapChoiceTowardsObjectiveData giverMapChoiceData = new QuestSubObjectiveMapChoiceTowardsObjectiveData(); // data about what objective governs the route for the giver's location
        [SerializeField] private QuestSubObjectiveMapChoiceTowardsObjectiveData endpointMapChoiceData = new QuestSubObjectiveMapChoiceTowardsObjectiveData(); // data about what objective governs the route for the endpoint's location

        [Header("Player Record")]
        [SerializeField] private List<QuestUnlockCondition> unhideConditions = new List<QuestUnlockCondition>();
        [SerializeField] private List<QuestUnlockCondition> unlockConditions = new List<QuestUnlockCondition>();
        [SerializeField] private List<QuestUnlockCondition> prohibitionConditions = new List<QuestUnlockCondition>();
        [SerializeField] private List<PlayerRecordVariableData> acceptancePlayerRecords = new List<PlayerRecordVariableData>();
        [SerializeField] private PlayerRecordVariableData activePlayerRecord;
        [SerializeField] private List<PlayerRecordVariableData> completionPlayerRecords = new List<PlayerRecordVariableData>();
        [SerializeField] private List<PlayerRecordVariableData> secondaryCompletionPlayerRecords = new List<PlayerRecordVariableData>();
        [SerializeField] private List<PlayerRecordVariableData> failurePlayerRecords = new List<PlayerRecordVariableData>();

        [Tooltip("If set, the quest will not be trackable either automatically or through player action")]
        [SerializeField] private bool untrackable;
        [Tooltip("If set, the quest will be automatically tracked, regardless of whether or not a different quest is currently tracked.")]
        [SerializeField] private bool forceTrack;
        [Tooltip("Don't consider this quest for auto-acceptance after turning in another quest.")]
        [SerializeField] private bool ignoreAutoAccept;

        [Header("Rewards")]
        [SerializeField] private List<QuestCompletionItemReward> completionItemRewards = new List<QuestCompletionItemReward>();
        /// <summary>
        /// One loot table, which may be rolled once per player in multiplayer, so drops scale with
        /// party size.
        /// </summary>
        [SerializeField] private LootTableData completionLootTableDropReward; // A loot table that will be run through to give drops to players. This can be run once for each player in a MP game.
        [SerializeField] private List<AbilityData> unlockedAbilityRewards = new List<AbilityData>();
        [SerializeField] private List<EquipmentData> unlockedItemRewards = new List<EquipmentData>();
        [SerializeField, Localize(false)] private string rewardsLockedText = String.Empty;
        [SerializeField] private QuestXPGoldRewardData xpGoldRewardData;
        [SerializeField] private QuestFriendshipRewardData friendshipRewardData;
        [SerializeField] private List<CosmeticData> cosmeticRewards = new();
        [SerializeField] private ItemDraftData itemDraftReward;

        [SerializeField] private List<StatusEffectData> statusEffectsToApplyOnAcceptance = new();

        [Header("Params")] [Tooltip("When the quest is completed, it is automatically turned in, rather than requiring you to turn it in")] 
        [SerializeField] private bool autoComplete;

        /// <summary>
        /// Not for dailies, which are identified by quest type instead.
        /// </summary>
        [Tooltip("For quests that can be replayed repeatedly; primarily used for run quests. Do not use this for daily quests.")]
        [SerializeField] private bool repeatable;

        [Tooltip("Most passive quests are auto-completed or turned in at a common place using a different flow. This flag forces the quest to use the standard turn-in flow.")]
        [SerializeField] private bool passiveQuestUsesStandardTurnInFlow;
        
        [Tooltip("If this is set, do not instantiate the QuestItemUI if there is no progress to be shown")]
        [SerializeField] private bool showHiddenIfNoProgress;
        
        [Tooltip("If this is set, do not instantiate the QuestItemUI if the quest is locked")]
        [SerializeField] private bool hideIfLocked;
        
        [Tooltip("If this is set, do not instantiate the QuestItemUI if the quest is completed")] 
        [SerializeField] private bool hideIfCompleted;
        
        [Tooltip("Determines the frequency of quest progress notifications")]
        [SerializeField] private QuestNotificationLevel notificationLevel;

        [Header("Season")]
        [Tooltip("Indicates whether this quest should use seasonal UI.")]
        [SerializeField] private bool seasonal;

        [Tooltip("If this is a run quest, the incoming party must have at least one class in this list OR one trinket in runQuestTrinketRequirement")]
        [SerializeField] private List<CharacterClassData> runQuestCharacterClassRequirement = new List<CharacterClassData>();

        [Tooltip("If this is a run quest, the incoming party must have at least one trinket in this list OR one class in runQuestCharacterClassRequirement")]
        [SerializeField] private List<TrinketData> runQuestTrinketRequirement = new List<TrinketData>();

        [Tooltip("Specifies platform achievement information for quests that serve as achievements.")]
        [SerializeField] private QuestAchievementData questAchievementData = new QuestAchievementData();

        [Header("Deprecated")]
        [Tooltip("The quest is no longer relevant to the game because of design reasons. Do not use this for seasonal quests that get removed prior to a transition, there are other workflows for that.")]
        [SerializeField, FormerlySerializedAs("obsolete")] private bool deprecated;
        /// <summary>
        /// Writes go through EditorOnlySetter, so the setter is meant for editor tooling rather
        /// than gameplay code.
        /// </summary>
        public bool Deprecated { get => deprecated; set => EditorOnlySetter.Set(ref deprecated, value); }
    }
}
