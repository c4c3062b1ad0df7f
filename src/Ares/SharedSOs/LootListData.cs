/*
 * Holds a list of loot tickets with two gating lists, status effects and player record conditions,
 * both named as all required. The gates are exposed read-only, while the ticket list is returned
 * as the mutable list itself.
 */
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class LootListData : BaseData
    {
        [SerializeField]
        private List<StatusEffectData> requireAllStatusEffectsFilter = new();
        [SerializeField]
        private List<PlayerRecordCondition> requireAllPlayerRecordConditions = new();
        [SerializeField]
        private List<LootTicketData> lootTickets = new();

        public IReadOnlyList<StatusEffectData> RequireAllStatusEffectsFilter => requireAllStatusEffectsFilter;
        public IReadOnlyList<PlayerRecordCondition> RequireAllPlayerRecordConditions => requireAllPlayerRecordConditions;
        public List<LootTicketData> LootTickets => lootTickets;
    }
}
