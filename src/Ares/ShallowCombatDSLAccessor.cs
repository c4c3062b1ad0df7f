#pragma warning disable 1591

using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// Defines one sub-objective: its progress target and how that target scales with party size,
    /// its requirement filters (stage, items, abilities, status effects, record conditions,
    /// targets, sources, class), its interaction and item data, and the conditions that block
    /// progress. It is Serializable so it can be nested inside another serialized asset.
    /// </summary>
    [Serializable]
    public sealed class QuestSubObjectiveData
    {
        /// <summary>
        /// Marked AssertNotNull, so authored data is expected to always assign it.
        /// </summary>
        [AssertNotNull]
        [SerializeField]
        private PlayerRecordVariableData playerRecord;
        [SerializeField]
        private bool sharedSubObjective;
        /// <summary>
        /// Base progress target. It is returned unchanged when countScalePerPlayerCount is empty
        /// and is multiplied by a per-player-count factor otherwise.
        /// </summary>
        [SerializeField]
        private int count;
        [SerializeField]
        private bool showCount;
        [SerializeField]
        private LootData itemToClearUponCompletion;
        [SerializeField]
        private DifficultyTierData requiredDifficultyTierData;
        [SerializeField]
        private bool requiresRankedModeOnly;
        [SerializeField]
        private int requiredTier;
        [SerializeField]
        private bool mustBeInCombat;
        [SerializeField]
        private bool requirementsMustBeMetByAllPartyMembers;
        [SerializeField]
        private bool obfuscateSubobjectiveUntilCompleted;
        /// <summary>
        /// This lifetime applies to the sub-objective's own progress.
        /// completionBlockerProgressLifetime below is kept separately and is exposed through its
        /// own property.
        /// </summary>
        [SerializeField]
        private QuestSubObjectiveProgressLifetime progressLifetime;
        [SerializeField]
        private QuestSubObjectiveProgressLifetime completionBlockerProgressLifetime;
        [Localize(false)]
        [SerializeField]
        private string description = string.Empty;
        /// <summary>
        /// Entry i holds the multiplier for i + 1 players, stored as fixed-point Fix values. A
        /// party larger than the list reuses the last entry.
        /// </summary>
        [SerializeField]
        private List<Fix> countScalePerPlayerCount = new List<Fix>();
        /// <summary>
        /// These nested data objects start as new instances, so their getters return an object
        /// rather than null on freshly created entries.
        /// </summary>
        [SerializeField]
        private QuestSubObjectiveInteractionData interactionData = new QuestSubObjectiveInteractionData();
        [SerializeField]
        private QuestSubObjectiveMapChoiceTowardsObjectiveData mapTowardsObjectiveData = new QuestSubObjectiveMapChoiceTowardsObjectiveData();
        [SerializeField]
        private QuestSubObjectiveItemData itemData = new QuestSubObjectiveItemData();
        [SerializeField]
        private QuestSubObjectiveCharacterClassData mainCharacterClassData = new QuestSubObjectiveCharacterClassData();
        /// <summary>
        /// The stage is stored as a GUID string rather than a direct reference. The attribute links
        /// the field to the Stage type for the inspector.
        /// </summary>
        [ScriptableObjectToGuid("Required Stage", typeof(LansaLix.Ares.WorldGen.Stage))]
        [SerializeField]
        private string requiredStage = string.Empty;
        /// <summary>
        /// Items, abilities and status effects are also held as GUID strings and are exposed only
        /// as IReadOnlyList views.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Required Items", typeof(EquipmentData))]
        private List<string> requiredItems = new List<string>();
        [SerializeField]
        [ScriptableObjectToGuid("Required Abilities", typeof(AbilityData))]
        private List<string> requiredAbilities = new List<string>();
        [SerializeField]
        [ScriptableObjectToGuid("Required Status Effects", typeof(StatusEffectData))]
        private List<string> requiredStatusEffects = new List<string>();
        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        [SerializeField]
        private List<UnitData> validTargets = new List<UnitData>();
        [SerializeField]
        private List<UnitData> validSources = new List<UnitData>();
        /// <summary>
        /// Each blocker carries its own id, set through QuestSubObjectiveCompletionBlocker.SetId.
        /// </summary>
        [SerializeField]
        [Tooltip("When any of these Conditions are true, progress for this subObjective is blocked.")]
        private List<QuestSubObjectiveCompletionBlocker> blockCompletionConditions = new List<QuestSubObjectiveCompletionBlocker>();
        /// <summary>
        /// Shown read-only in the inspector. It changes only through SetId.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private string id = string.Empty;

        // forward methods
        public int GetRequiredProgressForPlayerCount(int playerCount)
        {
            // An empty scale list means no per-player scaling, so the flat count is returned.
            // Otherwise the list index comes from the player count.
            if (countScalePerPlayerCount.Count > 0)
            {
                // Clamp keeps the index inside the list. For example, with scales [1, 1.5, 2], a
                // playerCount of 0 maps to index 0, 2 maps to index 1, and 7 maps to index 2.
                int index = Math.Clamp(playerCount - 1, 0, countScalePerPlayerCount.Count - 1);
                // The multiply is done in fixed-point: with count 10 and a scale of 1.5 the result
                // is 15. Fix.ToInt decides how a fractional product such as 1.25 × 10 = 12.5
                // becomes an int.
                return (countScalePerPlayerCount[index] * (Fix)count).ToInt();
            }
            return count;
        }

        /// <summary>
        /// Passes the field by ref so EditorOnlySetter.Set writes the new id directly into it.
        /// </summary>
        public void SetId(string setId) => EditorOnlySetter.Set<string>(ref id, setId);

        // forward fields
        public string Id => id;
        public string Description => description;
        public PlayerRecordVariableData PlayerRecord { get => playerRecord; }
        public bool SharedSubObjective => sharedSubObjective;
        public bool ShowCount => showCount;
        public LootData ItemToClearUponCompletion { get => itemToClearUponCompletion; }
        public QuestSubObjectiveInteractionData InteractionData { get => interactionData; }
        public QuestSubObjectiveMapChoiceTowardsObjectiveData MapTowardsObjectiveData { get => mapTowardsObjectiveData; }
        public QuestSubObjectiveItemData ItemData { get => itemData; }
        public QuestSubObjectiveCharacterClassData CharacterClassData { get => mainCharacterClassData; }
        public string RequiredStage => requiredStage;
        public IReadOnlyList<string> RequiredItems => requiredItems;
        public IReadOnlyList<string> RequiredAbilities => requiredAbilities;
        public IReadOnlyList<string> RequiredStatusEffects => requiredStatusEffects;
        public DifficultyTierData RequiredDifficultyTierData { get => requiredDifficultyTierData; }
        public bool RequiredRankModeOnly => requiresRankedModeOnly;
        public int RequiredTier => requiredTier;
        public bool MustBeInCombat => mustBeInCombat;
        public bool RequirementsMustBeMetByAllPartyMembers => requirementsMustBeMetByAllPartyMembers;
        public bool ObfuscateSubobjectiveUntilCompleted => obfuscateSubobjectiveUntilCompleted;
        /// <summary>
        /// Unlike RequiredItems and the other requirement lists, this returns the serialized List
        /// itself, so changes made by callers change the stored data.
        /// </summary>
        public List<PlayerRecordCondition> RequiredPlayerRecordConditions { get => requiredPlayerRecordConditions; }
        public IReadOnlyList<UnitData> ValidTargets => validTargets;
        public IReadOnlyList<UnitData> ValidSources => validSources;
        public QuestSubObjectiveProgressLifetime ProgressLifetime => progressLifetime;
        /// <summary>
        /// Also returns the live List instead of a read-only view.
        /// </summary>
        public List<QuestSubObjectiveCompletionBlocker> BlockCompletionConditions { get => blockCompletionConditions; }
        public QuestSubObjectiveProgressLifetime CompletionBlockerProgressLifetime => completionBlockerProgressLifetime;
    }

    /// <summary>
    /// Wraps a list of player-record conditions. QuestSetData and QuestSetSection hold lists of
    /// these for their unlock, unhide and story-progression checks.
    /// </summary>
    [Serializable]
    public sealed class QuestUnlockCondition
    {
        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        // forward fields
        public List<PlayerRecordCondition> RequiredPlayerRecordConditions { get => requiredPlayerRecordConditions; }
    }

    /// <summary>
    /// Pairs one player-record condition with an id, so that a sub-objective's blockers can be told
    /// apart.
    /// </summary>
    [Serializable]
    public sealed class QuestSubObjectiveCompletionBlocker
    {
        /// <summary>
        /// Starts as a new instance, so BlockerCondition is never null for entries created in code.
        /// </summary>
        [SerializeField]
        private PlayerRecordCondition blockerCondition = new PlayerRecordCondition();
        [SerializeField]
        [ReadOnly]
        private string id = string.Empty;

        // forward methods
        public void SetId(string setId) => EditorOnlySetter.Set<string>(ref id, setId);

        // forward fields
        public string Id => id;
        public PlayerRecordCondition BlockerCondition => blockerCondition;
    }

    /// <summary>
    /// Describes the interaction a sub-objective may require: the interactable, the dialogue event
    /// to play, an optional loot table to drop, where the loot drops, and whether the indicator is
    /// hidden.
    /// </summary>
    [Serializable]
    public sealed class QuestSubObjectiveInteractionData
    {
        /// <summary>
        /// RequiresInteraction is true exactly when this is assigned. The check casts to
        /// UnityEngine.Object so that Unity's overloaded equality applies, which also treats a
        /// destroyed asset as null.
        /// </summary>
        [SerializeField]
        private InteractableData interactable;
        [SerializeField]
        private NpcDialogueEventData dialogEventToPlayOnInteraction;
        [SerializeField]
        private LootTableData lootTableDropReward;
        [SerializeField]
        private bool dropLootOnPlayer;
        [SerializeField]
        private bool hideIndicator;

        // forward fields
        public bool RequiresInteraction => (UnityEngine.Object)interactable != (UnityEngine.Object)null;
        public InteractableData Interactable { get => interactable; }
        public NpcDialogueEventData DialogEventToPlayOnInteraction { get => dialogEventToPlayOnInteraction; }
        public LootTableData LootTableDropReward { get => lootTableDropReward; }
        public bool DropLootOnPlayer => dropLootOnPlayer;
        public bool HideInteractionIndicator => hideIndicator;
    }

    /// <summary>
    /// Holds the two interactables used for the book choice and the chunk choice on the map.
    /// </summary>
    [Serializable]
    public sealed class QuestSubObjectiveMapChoiceTowardsObjectiveData
    {
        [SerializeField]
        private InteractableData bookChoiceInteractable;
        [SerializeField]
        private InteractableData chunkChoiceInteractable;

        // forward fields
        public InteractableData BookChoiceInteractable { get => bookChoiceInteractable; }
        public InteractableData ChunkChoiceInteractable { get => chunkChoiceInteractable; }
    }

    /// <summary>
    /// Describes an item the sub-objective asks for, together with a drop chance and the loot
    /// tables involved.
    /// </summary>
    [Serializable]
    public sealed class QuestSubObjectiveItemData
    {
        /// <summary>
        /// RequiresItemCollection is true only when this is assigned and its TryGetLoot succeeds.
        /// The out values are discarded, since only success matters.
        /// </summary>
        [SerializeField]
        private LootData lootData;
        /// <summary>
        /// New entries start at 50.
        /// </summary>
        [SerializeField]
        private int dropChance = 50;
        [SerializeField]
        private List<LootTableData> lootTables = new List<LootTableData>();

        // forward fields
        public bool RequiresItemCollection => lootData != null && lootData.TryGetLoot(out IItemable _, out Type _);
        public LootData LootData { get => lootData; }
        public int DropChance => dropChance;
        public List<LootTableData> LootTables { get => lootTables; }
    }

    /// <summary>
    /// One item reward for completing a quest. Quantity defaults to 1, and the tooltip flag hides
    /// the item in the UI.
    /// </summary>
    [Serializable]
    public sealed class QuestCompletionItemReward
    {
        [SerializeField]
        private LootData lootData;
        [SerializeField]
        [Tooltip("Hide Item in UI")]
        private bool hideInUI;
        [SerializeField]
        private int quantity = 1;

        // forward fields
        public LootData LootData { get => lootData; }
        public int Quantity => quantity;
        public bool HideInUI => hideInUI;
    }

    /// <summary>
    /// RequiresSpecificClass is true when the class type is anything other than None or when at
    /// least one specific class is listed. Either one alone is enough.
    /// </summary>
    [Serializable]
    public sealed class QuestSubObjectiveCharacterClassData
    {
        [SerializeField]
        private CharacterClassType characterClassType;
        [SerializeField]
        private List<CharacterClassData> specificCharacterClasses = new List<CharacterClassData>();

        // forward fields
        public CharacterClassType CharacterClassType => characterClassType;
        public List<CharacterClassData> SpecificCharacterClasses { get => specificCharacterClasses; }
        public bool RequiresSpecificClass => characterClassType != CharacterClassType.None || specificCharacterClasses.Count > 0;
    }

    /// <summary>
    /// IsAchievementQuest is true when the Steam achievement id is neither null nor empty.
    /// </summary>
    [Serializable]
    public sealed class QuestAchievementData
    {
        [SerializeField]
        private string steamAchievementId = string.Empty;

        // forward fields
        public bool IsAchievementQuest => !string.IsNullOrEmpty(steamAchievementId);
        public string SteamAchievementId => steamAchievementId;
    }

    /// <summary>
    /// A standalone data asset that grants friendship points to one NPC. The NPC reference is
    /// marked AssertNotNull.
    /// </summary>
    public sealed class QuestFriendshipRewardData : BaseData
    {
        [AssertNotNull]
        [SerializeField]
        private NpcData npcData;
        [SerializeField]
        private int friendshipPoints;

        // forward fields
        public NpcData NpcData => npcData;
        public int FriendshipPoints => friendshipPoints;
    }

    /// <summary>
    /// A named list of quests held as its own asset. QuestSetData refers to these for its mutually
    /// exclusive daily quest lists.
    /// </summary>
    public sealed class QuestListData : BaseData
    {
        [SerializeField]
        private List<QuestData> quests = new List<QuestData>();

        // forward fields
        public List<QuestData> Quests { get => quests; }
    }

    /// <summary>
    /// A quest reward that acts as an item through the item interfaces. Most interface members
    /// return fixed answers: it cannot drop, does not stack (maximum stack size 1), cannot be sold,
    /// uses inventory overflow, has no color set and has no extra helper data. Its contents come
    /// from the loot-list filter pair.
    /// </summary>
    public sealed class QuestRewardLootPackData : BaseData, IItemable, INameable, IDescribeable, IFlavorText, IRarity, IGuid, IAssetAddressIcon, ILootable
    {
        [Header("Visuals")]
        [SerializeField]
        private AssetReference assetAddressLoot;
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;
        [Header("Loot Pack")]
        [SerializeField]
        private LootListFilterPair lootListFilterPair;
        [SerializeField]
        private string itemName = string.Empty;
        [Description]
        [SerializeField]
        private string description = string.Empty;
        [Description]
        [SerializeField]
        private string flavorText = string.Empty;
        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();
        [SerializeField]
        private RarityType rarity = RarityType.Common;
        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();
        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        // forward methods
        public LootListFilterPair GetLootListFilterPair() => lootListFilterPair;
        /// <summary>
        /// Always returns null, so callers that ask an IItemable for a color set must handle null
        /// for this type.
        /// </summary>
        public EquipmentColorSetData GetColorSet() => null;

        // forward fields
        public string NameKey => itemName;
        /// <summary>
        /// Combines the Unity object name, the name key and the Guid into a single string for logs.
        /// </summary>
        public string DebugName => "QuestRewardLootPackData-" + name + " (" + NameKey + " " + Guid + ")";
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => actionTags;
        public bool CanDrop => false;
        /// <summary>
        /// The ?. guard gives an empty string when the reference is missing, and so does a
        /// RuntimeKey that is not a string.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
        /// <summary>
        /// Uses the asset GUID, where AssetAddressIcon uses the runtime key, and also falls back to
        /// an empty string.
        /// </summary>
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? string.Empty;
        public RarityType Rarity => rarity;
        public bool IsStackable => false;
        public int MaxStackSize => 1;
        public bool ShouldUseInventoryOverflow => true;
        public EntityType EntityType => EntityType.QuestRewardLootPack;

        /// <summary>
        /// Unwraps the serialized wrapper list into plain CharacterClassType values.
        /// </summary>
        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            get
            {
                // A new list is built on every get. This allocates once per call, and editing the
                // result leaves the serialized filter unchanged.
                List<CharacterClassType> classTypes = new List<CharacterClassType>();
                foreach (CharacterClassTypeWrapper wrapper in characterClassFilter)
                {
                    classTypes.Add(wrapper.characterClassType);
                }
                return classTypes;
            }
        }

        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;
        public bool IsSellable => false;
        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();
    }

    /// <summary>
    /// Groups several quest sets under one title and icon.
    /// </summary>
    public sealed class QuestSetContainerData : BaseData, INameable, IAssetAddressIcon
    {
        [AssertNotNull]
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;
        [SerializeField]
        [Localize(false)]
        private string title = string.Empty;
        [SerializeField]
        private List<QuestSetData> questSetDatas = new List<QuestSetData>();

        // forward fields
        public string NameKey => title;
        /// <summary>
        /// Reads RuntimeKey with no ?. guard, so it relies on the AssertNotNull icon reference
        /// being present. A key that is not a string still gives an empty string.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon.RuntimeKey as string ?? string.Empty;
        public IReadOnlyList<QuestSetData> QuestSetDatas { get => questSetDatas; }
    }

    /// <summary>
    /// A quest set: a category, icons, an optional NPC, titles and locked texts, conditions for
    /// unlocking, unhiding and story completion, ordered sections of quests, and daily quest lists.
    /// LocTable names the string table used for its localized text.
    /// </summary>
    [LocTable("SoQuestSetDataStringTable")]
    public sealed class QuestSetData : BaseData, INameable, IDescribeable, IAssetAddressIcon
    {
        [SerializeField]
        private QuestSetCategory category;
        [SerializeField]
        [AssertNotNull]
        private AssetReferenceSprite assetAddressIcon;
        [SerializeField]
        private AssetReferenceSprite npcAssetAddressIcon;
        [SerializeField]
        private NpcData npcData;
        [SerializeField]
        private bool containsMilestones;
        [SerializeField]
        private bool extendPassiveAutoTrackingToEntireSet;
        /// <summary>
        /// When true, progress in this set is reset on a season transition.
        /// </summary>
        [Header("Season")]
        [SerializeField]
        private bool resetProgressOnSeasonTransition;
        [SerializeField]
        [Localize(false)]
        private string title = string.Empty;
        [SerializeField]
        [Localize(false)]
        [Description]
        private string description = string.Empty;
        [Localize(false)]
        [SerializeField]
        [Description]
        private string lockedText = string.Empty;
        /// <summary>
        /// Conditional locked texts are kept next to the plain lockedText.
        /// </summary>
        [SerializeField]
        private List<PlayerRecordConditionalText> conditionalLockedText = new List<PlayerRecordConditionalText>();
        [SerializeField]
        private List<QuestUnlockCondition> unlockConditions = new List<QuestUnlockCondition>();
        [SerializeField]
        private List<QuestUnlockCondition> unhideConditions = new List<QuestUnlockCondition>();
        [SerializeField]
        private List<QuestUnlockCondition> storyProgressionCompleteConditions = new List<QuestUnlockCondition>();
        [SerializeField]
        private List<QuestSetSection> sections = new List<QuestSetSection>();
        /// <summary>
        /// These daily quest lists are not gathered by GetAllQuests.
        /// </summary>
        [SerializeField]
        private List<QuestListData> mutuallyExclusiveDailyQuestsLists = new List<QuestListData>();

        // forward methods
        public void GetAllQuests(List<QuestData> results)
        {
            // Appends to the caller's list without clearing it, which lets one buffer collect
            // several sets. Quests come in section order and then list order. A quest that appears
            // in two sections is added twice.
            foreach (QuestSetSection section in sections)
            {
                foreach (QuestData quest in section.Quests)
                {
                    results.Add(quest);
                }
            }
        }

        // forward fields
        public QuestSetCategory Category => category;
        public string NameKey => title;
        public string DescriptionKey => description;
        public string LockedTextKey => lockedText;
        public List<PlayerRecordConditionalText> ConditionalLockedText { get => conditionalLockedText; }
        public string AssetAddressIcon => assetAddressIcon.RuntimeKey as string ?? string.Empty;
        /// <summary>
        /// The NPC icon is optional, so the reference is guarded with ?. and falls back to an empty
        /// string.
        /// </summary>
        public string NPCAssetAddressIcon => npcAssetAddressIcon?.RuntimeKey as string ?? string.Empty;
        public NpcData NpcData => npcData;
        public bool ContainsMilestones => containsMilestones;
        public IReadOnlyList<QuestUnlockCondition> UnlockConditions => unlockConditions;
        public IReadOnlyList<QuestUnlockCondition> UnhideConditions => unhideConditions;
        public IReadOnlyList<QuestUnlockCondition> StoryProgressionCompleteConditions
        {
            get => storyProgressionCompleteConditions;
        }

        public IReadOnlyList<QuestSetSection> Sections => sections;
        public IReadOnlyList<QuestListData> MutuallyExclusiveDailyQuestsLists => mutuallyExclusiveDailyQuestsLists;
        public bool ExtendingPassiveAutoTrackingToEntireSet => extendPassiveAutoTrackingToEntireSet;
        public bool ResetProgressOnSeasonTransition => resetProgressOnSeasonTransition;
    }

    /// <summary>
    /// A titled group of quests inside a QuestSetData, with its own locked text and its own unlock
    /// and unhide conditions.
    /// </summary>
    [Serializable]
    public sealed class QuestSetSection
    {
        [Localize(false)]
        [SerializeField]
        private string title = string.Empty;
        [SerializeField]
        [Localize(false)]
        private string description = string.Empty;
        [SerializeField]
        [Localize(false)]
        private string lockedText = string.Empty;
        [SerializeField]
        private List<PlayerRecordConditionalText> conditionalLockedText = new List<PlayerRecordConditionalText>();
        [SerializeField]
        private List<QuestUnlockCondition> unlockConditions = new List<QuestUnlockCondition>();
        [SerializeField]
        private List<QuestUnlockCondition> unhideConditions = new List<QuestUnlockCondition>();
        [SerializeField]
        private List<QuestData> quests = new List<QuestData>();

        // forward fields
        public string TitleKey => title;
        public string DescriptionKey => description;
        public string LockedTextKey => lockedText;
        public IReadOnlyList<PlayerRecordConditionalText> ConditionalLockedText => conditionalLockedText;
        public IReadOnlyList<QuestUnlockCondition> UnlockConditions => unlockConditions;
        public IReadOnlyList<QuestUnlockCondition> UnhideConditions => unhideConditions;
        public IReadOnlyList<QuestData> Quests => quests;
    }

    /// <summary>
    /// Completion rewards. The XP amount is an int, while the three gold amounts are long.
    /// </summary>
    public sealed class QuestXPGoldRewardData : BaseData
    {
        [SerializeField]
        private int completionXPReward;
        [SerializeField]
        private long completionGoldReward;
        [SerializeField]
        private long completionRunGoldReward;
        [SerializeField]
        private long completionTrinketGoldReward;

        // forward fields
        public int CompletionXPReward => completionXPReward;
        public long CompletionGoldReward => completionGoldReward;
        public long CompletionRunGoldReward => completionRunGoldReward;
        public long CompletionTrinketGoldReward => completionTrinketGoldReward;
    }

    /// <summary>
    /// Wraps one DifficultyBalanceMultipliers instance in its own asset. It is created inline, so
    /// the getter never returns null.
    /// </summary>
    public sealed class RankBalanceMultipliers : BaseData
    {
        [SerializeField]
        private DifficultyBalanceMultipliers difficultyBalanceMultipliers = new DifficultyBalanceMultipliers();

        // forward fields
        public DifficultyBalanceMultipliers DifficultyBalanceMultipliers { get => difficultyBalanceMultipliers; }
    }

    /// <summary>
    /// A list of rarity ticket entries, exposed as IReadOnlyCollection, which gives no indexer.
    /// </summary>
    public sealed class RarityTicketListData : BaseData
    {
        [SerializeField]
        private List<RarityTicketData> entries = new List<RarityTicketData>();

        // forward fields
        public IReadOnlyCollection<RarityTicketData> Entries => entries;
    }

    /// <summary>
    /// Settings for a whole run: book counts, the starting stage, the villains and books available,
    /// book overrides, the book mutators, the true-villain setup, and difficulty scaling per tier
    /// with a fallback.
    /// </summary>
    public sealed class RunConfigurationData : BaseData
    {
        [SerializeField]
        private int numBooksPerRun;
        [SerializeField]
        private int numBooksPerChoice;
        [SerializeField]
        private bool interstitialBeforeVillain;
        [SerializeField]
        [AssertNotNull]
        private LansaLix.Ares.WorldGen.Stage initialStage;
        [SerializeField]
        private bool randomizeVillainAndRunQuest;
        [SerializeField]
        [AssertNotNull]
        private StageMutatorListData availableBookMutators;
        [SerializeField]
        private InteractableData trueVillainVoteInteractable;
        [SerializeField]
        private LansaLix.Ares.WorldGen.Stage trueVillainStage;
        [SerializeField]
        private List<VillainData> availableVillains = new List<VillainData>();
        [SerializeField]
        private List<StageBookData> availableBooks = new List<StageBookData>();
        [SerializeField]
        private List<BookOverride> bookOverrides = new List<BookOverride>();
        [SerializeField]
        private List<StageBookData> booksUnavailableInFirstSelection = new List<StageBookData>();
        /// <summary>
        /// Used whenever no entry in difficultyScalingData matches the requested tier. Both lookup
        /// methods below read it.
        /// </summary>
        [SerializeField]
        private StageGenerationDifficultyScalingData difficultyScalingDataFallback = new StageGenerationDifficultyScalingData();
        [SerializeField]
        private List<StageGenerationDifficultyScalingData> difficultyScalingData = new List<StageGenerationDifficultyScalingData>();

        // forward methods
        public StageGenerationDifficultyScalingData GetDifficultyScalingDataForTier(int tier)
        {
            // The first entry whose Tier equals the requested tier wins, so a later duplicate tier
            // is never returned. For example, with tiers 1, 2 and 3 listed, a request for tier 5
            // returns the fallback rather than null.
            foreach (StageGenerationDifficultyScalingData scalingData in difficultyScalingData)
            {
                if (scalingData.Tier == tier)
                {
                    return scalingData;
                }
            }
            return difficultyScalingDataFallback;
        }

        /// <summary>
        /// Compares GUID strings against every tier's interstitial stage, then against the
        /// fallback's. Each entry's InterstitialStage has to be set, because its Guid is read
        /// directly.
        /// </summary>
        public bool IsStageInterstitialStage(string stageGuid)
        {
            foreach (StageGenerationDifficultyScalingData scalingData in difficultyScalingData)
            {
                if (scalingData.InterstitialStage.Guid == stageGuid)
                {
                    return true;
                }
            }
            return difficultyScalingDataFallback.InterstitialStage.Guid == stageGuid;
        }

        // forward fields
        public int NumBooksPerRun => numBooksPerRun;
        public int NumBooksPerChoice => numBooksPerChoice;
        public bool InterstitialBeforeVillain => interstitialBeforeVillain;
        public LansaLix.Ares.WorldGen.Stage InitialStage { get => initialStage; }
        public List<VillainData> AvailableVillains { get => availableVillains; }
        public List<StageBookData> AvailableBooks { get => availableBooks; }
        public IReadOnlyList<BookOverride> BookOverrides => bookOverrides;
        public IReadOnlyList<StageBookData> BooksUnavailableInFirstSelection => booksUnavailableInFirstSelection;
        public bool RandomizeVillainAndRunQuest => randomizeVillainAndRunQuest;
        public StageMutatorListData AvailableBookMutators { get => availableBookMutators; }
        public StageGenerationDifficultyScalingData DifficultyScalingDataFallback { get => difficultyScalingDataFallback; }
        public List<StageGenerationDifficultyScalingData> DifficultyScalingData { get => difficultyScalingData; }
        public InteractableData TrueVillainVoteInteractable { get => trueVillainVoteInteractable; }
        public LansaLix.Ares.WorldGen.Stage TrueVillainStage { get => trueVillainStage; }
    }

    /// <summary>
    /// Makes a book available when a given status effect is present. Both references are marked
    /// AssertNotNull.
    /// </summary>
    [Serializable]
    public sealed class BookOverride
    {
        [AssertNotNull]
        [SerializeField]
        private StatusEffectData unlockedByStatusEffect;
        [AssertNotNull]
        [SerializeField]
        private StageBookData book;

        // forward fields
        public StatusEffectData UnlockedByStatusEffect { get => unlockedByStatusEffect; }
        public StageBookData Book { get => book; }
    }
}
