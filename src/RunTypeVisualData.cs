/*
 * Maps run types to their localized titles through a list edited on the asset in Unity.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using UnityEngine;
using UnityEngine.Localization;

namespace LansaLix
{
    /// <summary>
    /// How each type of run is titled in the UI.
    /// </summary>
    [CreateAssetMenu(fileName = "RunTypeVisualData", menuName = "Artemis/Display/RunTypeVisualData")]
    public sealed class RunTypeVisualData : ScriptableObject
    {
        [Serializable]
        public sealed class Entry
        {
            [SerializeField] private RunType runType;
            [SerializeField] private LocalizedString titleLocString = new LocalizedString();

            public RunType RunType => runType;
            public LocalizedString TitleLocString => titleLocString;
        }

        [SerializeField] private List<Entry> entries = new List<Entry>();

        public bool TryGetEntryForRunType(RunType runType, out Entry entry)
        {
            // Find returns the first entry with that run type, so when two entries share a type
            // the later one is never used. When no entry matches, entry is null and the method
            // returns false.
            entry = entries.Find(e => e.RunType == runType);
            return entry != null;
        }
    }
}
