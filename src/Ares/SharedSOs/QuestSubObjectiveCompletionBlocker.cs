using System;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

/// <summary>
/// A single player record condition that blocks sub-objective progress, with an editor-assigned id.
/// </summary>
[Serializable]
public sealed class QuestSubObjectiveCompletionBlocker {
    public string Id => id;
    public PlayerRecordCondition BlockerCondition => blockerCondition;

    /// <summary>
    /// Sets guid of the SO. Only to be used from the editor!
    /// </summary>
    public void SetId(string setId) {
        // The id is meant to be set only from the editor.
        EditorOnlySetter.Set(ref id, setId);
    }

    [SerializeField]
    private PlayerRecordCondition blockerCondition = new PlayerRecordCondition();
    [ReadOnly]
    [SerializeField]
    private string id = string.Empty;
}
}
