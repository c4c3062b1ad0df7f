/*
 * Asset data wrapping a list of quests; the getter returns the serialized list itself, so any edit
 * a caller makes changes the asset's list.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class QuestListData : BaseData {
    public List<QuestData> Quests => quests;

    [SerializeField]
    private List<QuestData> quests = new List<QuestData>();
}
}
