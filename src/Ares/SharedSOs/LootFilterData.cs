using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// Weighted rarity roll: each rarity's chance is its tickets over the sum of all five, e.g.
    /// 60/30/10/0/0 gives common 60%, rare 10%, and epic or legendary never.
    /// </summary>
    public sealed class LootFilterData : BaseData
    {
        // Each key, which is each rarity, represents a weighted chance to be picked.
        // The higher the chances, the more likely the rarity is going to be chosen.
        [SerializeField]
        private int commonTickets;
        public int CommonTickets => commonTickets;
        [SerializeField]
        private int uncommonTickets;
        public int UncommonTickets => uncommonTickets;
        [SerializeField]
        private int rareTickets;
        public int RareTickets => rareTickets;
        [SerializeField]
        private int epicTickets;
        public int EpicTickets => epicTickets;
        [SerializeField]
        private int legendaryTickets;
        public int LegendaryTickets => legendaryTickets;
        [SerializeField]
        private List<EquipmentTypeWrapper> slotFilter = new();
        
        /// <summary>
        /// Builds a new list on every read, so callers may modify it freely but should cache it in
        /// hot paths.
        /// </summary>
        public List<EquipmentType> SlotFilter
        {
            get
            {
                var list = new List<EquipmentType>();
                foreach (var equipmentTypeWrapper in slotFilter)
                {
                    list.Add(equipmentTypeWrapper.equipmentType);
                }

                return list;
            }
        }
    }
}
