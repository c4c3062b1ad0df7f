/*
 * Item-collection settings for a sub-objective: the loot to collect, a drop chance that defaults
 * to 50, and a list of loot tables.
 */
using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestSubObjectiveItemData {
    /// <summary>
    /// Requires both an assigned LootData and a successful TryGetLoot. The call's out values are
    /// discarded, so only its success counts.
    /// </summary>
    public bool RequiresItemCollection => lootData != null && lootData.TryGetLoot(out _, out _);
    public LootData LootData => lootData;
    public int DropChance => dropChance;
    public List<LootTableData> LootTables => lootTables;

    [SerializeField]
    private LootData lootData;
    [SerializeField]
    private int dropChance = 50;
    [SerializeField]
    private List<LootTableData> lootTables = new List<LootTableData>();
}
}
