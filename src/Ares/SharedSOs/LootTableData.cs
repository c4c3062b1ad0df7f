/*
 * Groups three kinds of loot sources for one table: loot entries listed directly, and two lists of
 * LootListFilterPair entries, one for first-time drops and one for per-call rolls. The class only
 * stores them. The getters hand back the serialized lists themselves, not copies, so edits made
 * through them change the asset's data.
 */
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class LootTableData : BaseData
    {
        [SerializeField]
        [Header("These items are always dropped when the table is called")]
        private List<LootData> explicitItems = new();
        // these items always drop the first time that the loot table is called only, useful for rewards in narrative content
        [Header("These items are dropped only the first time the table is called")]
        [SerializeField] 
        private List<LootListFilterPair> firstTimeItems = new(); 
        [Header("One item from each provided LootList will be generated when the table is called")]
        [SerializeField]
        private List<LootListFilterPair> lootLists = new();
        
        public List<LootData> GetExplicitLootItems()
        {
            return explicitItems;
        }

        public List<LootListFilterPair> GetFirstTimeItems()
        {
            return firstTimeItems;
        }
        
        public List<LootListFilterPair> GetLootListDatas()
        {
            return lootLists;
        }
    }
}
