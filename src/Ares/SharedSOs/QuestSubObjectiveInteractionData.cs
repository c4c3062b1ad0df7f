/*
 * Optional interaction settings for a sub-objective: the interactable to use, a dialogue event to
 * play when interacting, a loot table dropped as a reward, and flags for dropping loot on the
 * player and hiding the indicator.
 */
using System;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestSubObjectiveInteractionData {
    /// <summary>
    /// An interaction is required exactly when an interactable is assigned; the other fields play
    /// no part in this check.
    /// </summary>
    public bool RequiresInteraction => interactable != null;
    public InteractableData Interactable => interactable;
    public NpcDialogueEventData DialogEventToPlayOnInteraction => dialogEventToPlayOnInteraction;
    public LootTableData LootTableDropReward => lootTableDropReward;
    public bool DropLootOnPlayer => dropLootOnPlayer;
    public bool HideInteractionIndicator => hideIndicator;

    [SerializeField]
    private InteractableData interactable;
    [SerializeField]
    private NpcDialogueEventData dialogEventToPlayOnInteraction;
    [SerializeField]
    private LootTableData lootTableDropReward;
    [SerializeField]
    private bool dropLootOnPlayer;
    [SerializeField]
    private bool hideIndicator;
}
}
