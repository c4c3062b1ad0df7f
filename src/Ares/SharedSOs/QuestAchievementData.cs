/*
 * Holds a serialized achievement id for a quest; a quest counts as an achievement quest only when
 * that id is neither null nor empty.
 */
using System;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestAchievementData {
    public bool IsAchievementQuest => !string.IsNullOrEmpty(steamAchievementId);
    public string SteamAchievementId => steamAchievementId;

    [SerializeField]
    private string steamAchievementId = string.Empty;
}
}
