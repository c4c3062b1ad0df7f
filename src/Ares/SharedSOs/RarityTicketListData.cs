/*
 * Asset data holding a list of rarity ticket entries. The list is exposed as a read-only
 * collection backed by the serialized list itself, not a copy.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class RarityTicketListData : BaseData {
    [SerializeField]
    private List<RarityTicketData> entries = new List<RarityTicketData>();
    public IReadOnlyCollection<RarityTicketData> Entries => entries;
}
}
