/*
 * One section of a quest set: localization keys for its title, description and locked text,
 * conditional locked text, unlock and unhide condition lists, and its ordered quests. Each list is
 * exposed read-only, but the view is the serialized list itself, not a copy.
 */
using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestSetSection {
    public string TitleKey => title;
    public string DescriptionKey => description;
    public string LockedTextKey => lockedText;
    public IReadOnlyList<PlayerRecordConditionalText> ConditionalLockedText => conditionalLockedText;
    public IReadOnlyList<QuestUnlockCondition> UnlockConditions => unlockConditions;
    public IReadOnlyList<QuestUnlockCondition> UnhideConditions => unhideConditions;
    /// <summary>
    /// QuestSetData.GetAllQuests walks this list in order when it flattens a set.
    /// </summary>
    public IReadOnlyList<QuestData> Quests => quests;

    [LocalizeAttribute(false)]
    [SerializeField]
    private string title = string.Empty;
    [SerializeField]
    [LocalizeAttribute(false)]
    private string description = string.Empty;
    [SerializeField]
    [LocalizeAttribute(false)]
    private string lockedText = string.Empty;
    [SerializeField]
    private List<PlayerRecordConditionalText> conditionalLockedText = new List<PlayerRecordConditionalText>();
    [SerializeField]
    private List<QuestUnlockCondition> unlockConditions = new List<QuestUnlockCondition>();
    [SerializeField]
    private List<QuestUnlockCondition> unhideConditions = new List<QuestUnlockCondition>();
    [SerializeField]
    private List<QuestData> quests = new List<QuestData>();
}
}
