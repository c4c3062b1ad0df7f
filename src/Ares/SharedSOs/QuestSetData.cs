/*
 * Describes a quest set asset: its category, localization keys for title, description and locked
 * text, a required icon, an optional NPC and NPC icon, and condition lists exposed as unlock,
 * unhide and story-progression-complete conditions. Its quests live inside ordered sections, and
 * GetAllQuests flattens them into a list the caller supplies. Further settings hold daily quest
 * lists marked mutually exclusive, a flag that extends passive auto-tracking to the whole set, and
 * a flag that resets progress on a season transition. The LocTable attribute names the string
 * table that its localized fields use.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[LocTable("SoQuestSetDataStringTable")]
public sealed class QuestSetData : BaseData, INameable, IDescribeable, IAssetAddressIcon {
    public QuestSetCategory Category => category;
    public string NameKey => title;
    public string DescriptionKey => description;
    public string LockedTextKey => lockedText;
    /// <summary>
    /// Returns the serialized list itself rather than a read-only view, so callers can change the
    /// asset's entries.
    /// </summary>
    public List<PlayerRecordConditionalText> ConditionalLockedText => conditionalLockedText;
    /// <summary>
    /// Reads the main icon without a null check, relying on AssertNotNull. The NPC icon below is
    /// optional and gives an empty string when unassigned.
    /// </summary>
    public string AssetAddressIcon => assetAddressIcon.RuntimeKey as string ?? string.Empty;
    public string NPCAssetAddressIcon => npcAssetAddressIcon?.RuntimeKey as string ?? string.Empty;
    public NpcData NpcData => npcData;
    public bool ContainsMilestones => containsMilestones;
    public IReadOnlyList<QuestUnlockCondition> UnlockConditions => unlockConditions;
    public IReadOnlyList<QuestUnlockCondition> UnhideConditions => unhideConditions;
    public IReadOnlyList<QuestUnlockCondition> StoryProgressionCompleteConditions => storyProgressionCompleteConditions;
    public IReadOnlyList<QuestSetSection> Sections => sections;
    public IReadOnlyList<QuestListData> MutuallyExclusiveDailyQuestsLists => mutuallyExclusiveDailyQuestsLists;
    public bool ExtendingPassiveAutoTrackingToEntireSet => extendPassiveAutoTrackingToEntireSet;
    public bool ResetProgressOnSeasonTransition => resetProgressOnSeasonTransition;

    [SerializeField]
    private QuestSetCategory category;
    [SerializeField]
    [LocalizeAttribute(false)]
    private string title = string.Empty;
    [SerializeField]
    [LocalizeAttribute(false)]
    [Description]
    private string description = string.Empty;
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
    [Description]
    [LocalizeAttribute(false)]
    private string lockedText = string.Empty;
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
    [SerializeField]
    private List<QuestListData> mutuallyExclusiveDailyQuestsLists = new List<QuestListData>();
    [SerializeField]
    private bool extendPassiveAutoTrackingToEntireSet = false;
    [SerializeField]
    [Header("Season")]
    private bool resetProgressOnSeasonTransition;

    /// <summary>
    /// Appends every quest of every section in section order, then in quest order within each
    /// section. The results list is not cleared first, so pass an empty list to get only this set's
    /// quests. A quest listed in two sections is added twice, and a set with no sections adds
    /// nothing.
    /// </summary>
    public void GetAllQuests(List<QuestData> results) {
        for(int i = 0;i < sections.Count;i++) {
            QuestSetSection section = sections[i];
            for (int i2 = 0; i2 < section.Quests.Count; i2++) {
                QuestData quest = section.Quests[i2];
                results.Add(quest);
            }
        }
    }
}
}
