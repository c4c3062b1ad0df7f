/*
 * Bundles a list of player record conditions into one condition entry. QuestSetData and
 * QuestSetSection keep lists of these for unlocking and unhiding.
 */
using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestUnlockCondition {
    public List<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;

    [SerializeField]
    private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
}
}
