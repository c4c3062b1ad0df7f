/*
 * Holds the whole serialized definition of a quest: text keys, an ink asset and icons, objectives,
 * giver and endpoint, player-record conditions and side effects, rewards, and flags that steer
 * tracking, turn-in and UI. Nearly every member is a plain getter. The few with logic turn missing
 * references into empty strings or zeros, classify the quest from its single QuestType, and search
 * the objectives for a sub-objective by id. Several list getters return the serialized List itself
 * rather than a read-only view, so callers that modify them change the asset's data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using LansaLix;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [LocTable("SoQuestDataStringTable")]
    public sealed class QuestData : BaseData, INameable, IAssetAddressIcon
    {
        [SerializeField]
        [Localize(false)]
        private string displayName = string.Empty;

        [SerializeField]
        private bool hideDisplayName = false;

        /// <summary>
        /// FormerlySerializedAs makes values saved under the field name "obsolete" load into this
        /// field; removing it would drop those saved values to false.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("obsolete")]
        [Header("Deprecated")]
        [Tooltip("The quest is no longer relevant to the game because of design reasons. Do not use this for seasonal quests that get removed prior to a transition, there are other workflows" +
                 " for that.")]
        private bool deprecated;

        /// <summary>
        /// RunOnly, Passive and Daily below are all derived from this one value rather than stored
        /// separately.
        /// </summary>
        [SerializeField]
        private QuestType questType;

        [SerializeField]
        private bool useObjectiveTextIfPassive;

        [SerializeField]
        private UnityEngine.AddressableAssets.AssetReference inkJSON;

        [SerializeField]
        private AssetReferenceSprite milestoneIcon;

        [SerializeField]
        private AssetReferenceSprite victoryBoardIcon;

        /// <summary>
        /// The two knot names are stored as plain strings; nothing here checks that they match
        /// anything inside inkJSON.
        /// </summary>
        [SerializeField]
        private string descriptionTextKnot = string.Empty;

        [SerializeField]
        private string completionTextKnot = string.Empty;

        /// <summary>
        /// FormerlySerializedAs lets data saved under turnInText load into this field.
        /// </summary>
        [SerializeField,  FormerlySerializedAs("turnInText"), Localize(false)]
        private string turnInObjectiveText = string.Empty;

        [SerializeField]
        private bool showTurnInAsObjective;

        [SerializeField,  Localize(false)]
        private string shortDescriptionText = string.Empty;

        [SerializeField, Localize(false)]
        private string questLogDescriptionText = string.Empty;

        [SerializeField, Localize(false)]
        private string unlockRequirementsText = string.Empty;

        /// <summary>
        /// Only stored and exposed read-only here; choosing between these entries and
        /// unlockRequirementsText is left to callers.
        /// </summary>
        [SerializeField]
        private List<PlayerRecordConditionalText> conditionalUnlockRequirementsText = new List<PlayerRecordConditionalText>();

        [SerializeField, Localize(false)]
        private string preObjectiveText = string.Empty;

        [SerializeField, Localize(false)]
        private string tooltipTextOverride = string.Empty;

        [SerializeField]
        private int level;

        [SerializeField]
        private QuestFmvType questFmvType = QuestFmvType.None;

        /// <summary>
        /// TryGetSubObjectiveDataWithId searches this list in order, so the order here decides
        /// which sub-objective wins when ids repeat.
        /// </summary>
        [SerializeField]
        private List<QuestObjectiveData> objectives = new List<QuestObjectiveData>();

        [SerializeField]
        private AbilityData associatedAbilityData;

        [SerializeField]
        private QuestAbilityType questAbilityType;

        [Header("Giver & Endpoint")]
        [SerializeField]
        private InteractableData interactableGiver;

        /// <summary>
        /// Carries AssertNotNull, while interactableGiver does not.
        /// </summary>
        [SerializeField]
        [AssertNotNull]
        private InteractableData interactableEndpoint;

        /// <summary>
        /// Both map-choice fields start as new instances rather than null, so a freshly created
        /// asset can read them without a null check.
        /// </summary>
        [Header("Give & Endpoint Map Choice Data")]
        [SerializeField]
        private QuestSubObjectiveMapChoiceTowardsObjectiveData giverMapChoiceData = new QuestSubObjectiveMapChoiceTowardsObjectiveData();

        [SerializeField]
        private QuestSubObjectiveMapChoiceTowardsObjectiveData endpointMapChoiceData = new QuestSubObjectiveMapChoiceTowardsObjectiveData();

        [Header("Player Record")]
        [SerializeField]
        private List<QuestUnlockCondition> unhideConditions = new List<QuestUnlockCondition>();

        [SerializeField]
        private List<QuestUnlockCondition> unlockConditions = new List<QuestUnlockCondition>();

        [SerializeField]
        private List<QuestUnlockCondition> prohibitionConditions = new List<QuestUnlockCondition>();

        [SerializeField]
        private List<PlayerRecordVariableData> acceptancePlayerRecords = new List<PlayerRecordVariableData>();

        [SerializeField]
        private List<PlayerRecordVariableData> completionPlayerRecords = new List<PlayerRecordVariableData>();

        [SerializeField]
        private List<PlayerRecordVariableData> secondaryCompletionPlayerRecords = new List<PlayerRecordVariableData>();

        [SerializeField]
        private List<PlayerRecordVariableData> failurePlayerRecords = new List<PlayerRecordVariableData>();

        [Header("Rewards")]
        [SerializeField]
        private List<QuestCompletionItemReward> completionItemRewards = new List<QuestCompletionItemReward>();

        [SerializeField]
        private List<AbilityData> unlockedAbilityRewards = new List<AbilityData>();

        [SerializeField]
        private List<EquipmentData> unlockedItemRewards = new List<EquipmentData>();

        [SerializeField, Localize(false)]
        private string rewardsLockedText = string.Empty;

        [SerializeField]
        private List<CosmeticData> cosmeticRewards = new List<CosmeticData>();

        /// <summary>
        /// May be left unassigned; the Completion reward getters below then report zero.
        /// </summary>
        [SerializeField]
        private QuestXPGoldRewardData xpGoldRewardData;

        [SerializeField]
        private QuestFriendshipRewardData friendshipRewardData;

        [SerializeField]
        private LootTableData completionLootTableDropReward;

        /// <summary>
        /// Read only through TryGetItemDraftReward, which reports whether one is assigned.
        /// </summary>
        [SerializeField]
        private ItemDraftData itemDraftReward;

        [SerializeField]
        private List<StatusEffectData> statusEffectsToApplyOnAcceptance = new List<StatusEffectData>();

        [SerializeField]
        [Header("Params")]
        [Tooltip("When the quest is completed, it is automatically turned in, rather than requiring you to turn it in")]
        private bool autoComplete;

        [SerializeField]
        [Tooltip("For quests that can be replayed repeatedly; primarily used for run quests. Do not use this for daily quests.")]
        private bool repeatable;

        [SerializeField]
        [Tooltip("Most passive quests are auto-completed or turned in at a common place using a different flow. This flag forces the quest to use the standard turn-in flow.")]
        private bool passiveQuestUsesStandardTurnInFlow;

        [SerializeField]
        [Tooltip("If this is set, do not instantiate the QuestItemUI if there is no progress to be shown")]
        private bool showHiddenIfNoProgress;

        [SerializeField]
        [Tooltip("If this is set, do not instantiate the QuestItemUI if the quest is locked")]
        private bool hideIfLocked;

        [SerializeField]
        [Tooltip("If this is set, do not instantiate the QuestItemUI if the quest is completed")]
        private bool hideIfCompleted;

        [SerializeField]
        [Tooltip("Determines the frequency of quest progress notifications")]
        private QuestNotificationLevel notificationLevel;

        [SerializeField]
        private PlayerRecordVariableData activePlayerRecord;

        [SerializeField]
        [Tooltip("If set, the quest will not be trackable either automatically or through player action")]
        private bool untrackable;

        [SerializeField]
        [Tooltip("If set, the quest will be automatically tracked, regardless of whether or not a different quest is currently tracked.")]
        private bool forceTrack;

        [SerializeField]
        [Tooltip("Don't consider this quest for auto-acceptance after turning in another quest.")]
        private bool ignoreAutoAccept;

        [SerializeField]
        [Tooltip("If this is a run quest, the incoming party must have at least one class in this list OR one trinket in runQuestTrinketRequirement")]
        private List<CharacterClassData> runQuestCharacterClassRequirement = new List<CharacterClassData>();

        [Tooltip("If this is a run quest, the incoming party must have at least one trinket in this list OR one class in runQuestCharacterClassRequirement")]
        [SerializeField]
        private List<TrinketData> runQuestTrinketRequirement = new List<TrinketData>();

        [SerializeField]
        [Header("Season")]
        [Tooltip("Indicates whether this quest should use seasonal UI.")]
        private bool seasonal;

        /// <summary>
        /// Starts as a new instance, so QuestAchievementData is not null on a freshly created
        /// asset.
        /// </summary>
        [Tooltip("Specifies platform achievement information for quests that serve as achievements.")]
        [SerializeField]
        private QuestAchievementData questAchievementData = new QuestAchievementData();

        /// <summary>
        /// Turns a null display name into an empty string, so NameKey and the DebugName built from
        /// it never carry null.
        /// </summary>
        public string NameKey => this.displayName ?? string.Empty;
        public string DebugName => "QuestData-" + this.name + " (" + this.NameKey + " " + this.Guid + ")";
        public bool HideDisplayName => this.hideDisplayName;
        public QuestType QuestType => this.questType;
        public bool Seasonal => this.seasonal;
        public bool UseObjectiveTextIfPassive => this.useObjectiveTextIfPassive;
        public AssetReference InkJSON => this.inkJSON;
        /// <summary>
        /// Uses the milestone sprite's runtime key as the icon address; a missing reference, or a
        /// key that is not a string, gives an empty string. The victory-board address on the next
        /// line follows the same rule.
        /// </summary>
        public string AssetAddressIcon => this.milestoneIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressVictoryBoardIcon => this.victoryBoardIcon?.RuntimeKey as string ?? string.Empty;
        public string DescriptionTextKnot => this.descriptionTextKnot;
        public string CompletionTextKnot => this.completionTextKnot;
        public string TurnInObjectiveText => this.turnInObjectiveText;
        public bool ShowTurnInAsObjective => this.showTurnInAsObjective;
        public string ShortDescriptionText => this.shortDescriptionText;
        public string QuestLogDescriptionText => this.questLogDescriptionText;
        public string UnlockRequirementsText => this.unlockRequirementsText;
        public IReadOnlyList<PlayerRecordConditionalText> ConditionalUnlockRequirementsText => this.conditionalUnlockRequirementsText;
        public string PreObjectiveText => this.preObjectiveText;
        public string TooltipTextOverride => this.tooltipTextOverride;
        public int Level => this.level;
        public QuestFmvType QuestFmvType => this.questFmvType;
        /// <summary>
        /// Returns the serialized list itself, so adding or removing objectives through it edits
        /// the asset.
        /// </summary>
        public List<QuestObjectiveData> Objectives => this.objectives;
        public AbilityData AssociatedAbilityData => this.associatedAbilityData;
        public QuestAbilityType QuestAbilityType => this.questAbilityType;
        public InteractableData InteractableGiver => this.interactableGiver;
        public InteractableData InteractableEndpoint => this.interactableEndpoint;
        public QuestSubObjectiveMapChoiceTowardsObjectiveData GiverMapChoiceData => this.giverMapChoiceData;
        public QuestSubObjectiveMapChoiceTowardsObjectiveData EndpointMapChoiceData => this.endpointMapChoiceData;

        /// <summary>
        /// These condition and player-record getters also hand out the live lists, unlike the
        /// ability, item and cosmetic reward getters further down, which return read-only views.
        /// </summary>
        public List<QuestUnlockCondition> UnhideConditions => this.unhideConditions;
        public List<QuestUnlockCondition> UnlockConditions => this.unlockConditions;
        public List<QuestUnlockCondition> ProhibitionConditions => this.prohibitionConditions;
        public List<PlayerRecordVariableData> AcceptancePlayerRecords => this.acceptancePlayerRecords;
        public List<PlayerRecordVariableData> CompletionPlayerRecords => this.completionPlayerRecords;
        public List<PlayerRecordVariableData> SecondaryCompletionPlayerRecords => this.secondaryCompletionPlayerRecords;
        public List<QuestCompletionItemReward> CompletionItemRewards => this.completionItemRewards;
        public List<PlayerRecordVariableData> FailurePlayerRecords => this.failurePlayerRecords;
        public QuestXPGoldRewardData XpGoldRewardData => this.xpGoldRewardData;
        /// <summary>
        /// Each amount is zero when no XP/gold reward data is assigned. XP is an int, while the
        /// three gold amounts are long, so they fall back to 0L.
        /// </summary>
        public int CompletionXPReward => this.xpGoldRewardData != null ? this.xpGoldRewardData.CompletionXPReward : 0;
        public long CompletionGoldReward => this.xpGoldRewardData != null ? this.xpGoldRewardData.CompletionGoldReward : 0L;
        public long CompletionRunGoldReward => this.xpGoldRewardData != null ? this.xpGoldRewardData.CompletionRunGoldReward : 0L;
        public long CompletionTrinketGoldReward => this.xpGoldRewardData != null ? this.xpGoldRewardData.CompletionTrinketGoldReward : 0L;
        public QuestFriendshipRewardData FriendshipRewardData => this.friendshipRewardData;
        public LootTableData CompletionLootTableDropReward => this.completionLootTableDropReward;

        public IReadOnlyList<AbilityData> UnlockedAbilityRewards => this.unlockedAbilityRewards;
        public IReadOnlyList<EquipmentData> UnlockedItemRewards => this.unlockedItemRewards;
        public string RewardsLockedText => this.rewardsLockedText;
        public IReadOnlyList<CosmeticData> CosmeticRewards => this.cosmeticRewards;

        /// <summary>
        /// value is always assigned, and is null when no draft reward is set; the bool is just that
        /// null check.
        /// </summary>
        public bool TryGetItemDraftReward(out ItemDraftData value)
        {
            value = this.itemDraftReward;
            return value != null;
        }

        public IReadOnlyList<StatusEffectData> StatusEffectsToApplyOnAcceptance => this.statusEffectsToApplyOnAcceptance;
        public bool AutoComplete => this.autoComplete;
        public bool Repeatable => this.repeatable;
        public bool PassiveQuestUsesStandardTurnInFlow => this.passiveQuestUsesStandardTurnInFlow;
        public bool ShowHiddenIfNoProgress => this.showHiddenIfNoProgress;
        public bool HideIfLocked => this.hideIfLocked;
        public bool HideIfCompleted => this.hideIfCompleted;
        public QuestNotificationLevel NotificationLevel => this.notificationLevel;
        /// <summary>
        /// RunOnly, Passive and Daily are computed from QuestType on every read. A Daily quest
        /// counts as both Passive and Daily, Season_Achievement and Task count as Passive only, and
        /// RunOnly never overlaps with Passive.
        /// </summary>
        public bool RunOnly => this.QuestType == QuestType.RunOnly;
        public bool Passive => this.QuestType == QuestType.Season_Achievement || this.QuestType == QuestType.Task || this.QuestType == QuestType.Daily;
        public bool Daily => this.QuestType == QuestType.Daily;
        public PlayerRecordVariableData ActivePlayerRecord => this.activePlayerRecord;
        public bool Untrackable => this.untrackable;
        public bool ForceTrack => this.forceTrack;
        public bool IgnoreAutoAccept => this.ignoreAutoAccept;
        public IReadOnlyList<CharacterClassData> RunQuestCharacterClassRequirement => this.runQuestCharacterClassRequirement;
        public IReadOnlyList<TrinketData> RunQuestTrinketRequirement => this.runQuestTrinketRequirement;
        public QuestAchievementData QuestAchievementData => this.questAchievementData;
        /// <summary>
        /// The getter reads the field directly, but writes go through EditorOnlySetter rather than
        /// assigning the field.
        /// </summary>
        public bool Deprecated
        {
            get => this.deprecated;
            set => EditorOnlySetter.Set(ref this.deprecated, value);
        }

        /// <summary>
        /// Scans objectives in list order, and each one's sub-objectives in order, returning the
        /// first whose Id equals id under ordinal string comparison; duplicate ids therefore
        /// resolve to the earliest. On a miss, subObjectiveData is null and the result is false.
        /// Example: if objective 0 holds ids a and b and objective 1 holds b, looking up b returns
        /// objective 0's entry.
        /// </summary>
        public bool TryGetSubObjectiveDataWithId(string id, out QuestSubObjectiveData subObjectiveData)
        {
            foreach (var objectiveData in this.objectives)
            {
                foreach (var child in objectiveData.SubObjectives)
                {
                    if (child.Id == id)
                    {
                        subObjectiveData = child;
                        return true;
                    }
                }
            }

            subObjectiveData = null;
            return false;
        }
    }
}
