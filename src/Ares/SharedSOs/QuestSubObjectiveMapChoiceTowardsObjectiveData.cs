/*
 * Holds two optional interactables, one for a book choice and one for a chunk choice, which
 * QuestSubObjectiveData exposes through MapTowardsObjectiveData.
 */
using System;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestSubObjectiveMapChoiceTowardsObjectiveData {
    [SerializeField]
    private InteractableData bookChoiceInteractable;
    [SerializeField]
    private InteractableData chunkChoiceInteractable;

    public InteractableData BookChoiceInteractable => bookChoiceInteractable;
    public InteractableData ChunkChoiceInteractable => chunkChoiceInteractable;
}
}
