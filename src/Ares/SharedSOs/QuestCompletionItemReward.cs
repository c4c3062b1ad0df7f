/*
 * Describes one item granted on quest completion: a loot entry, a quantity that defaults to 1 when
 * left unset, and a flag that keeps the item out of the UI.
 */
using System;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestCompletionItemReward {
    public LootData LootData => lootData;
    public int Quantity => quantity;
    public bool HideInUI => hideInUI;

    [SerializeField]
    private LootData lootData;
    [SerializeField]
    private int quantity = 1;
    [Tooltip("Hide Item in UI")]
    [SerializeField]
    private bool hideInUI = false;
}
}
