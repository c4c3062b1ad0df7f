/*
 * Asset mapping RangeMode values to icon sprites, looked up through GetEntry.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using UnityEngine;

[CreateAssetMenu(fileName = "RangeDisplayData", menuName = "Artemis/Display/RangeDisplayData")]
public class RangeDisplayData : ScriptableObject
{
    [SerializeField] private List<Entry> entries = new();

    public Entry GetEntry(RangeMode rangeMode)
    {
        // Returns the first matching entry, or null when no entry has that mode.
        return entries.Find(e => e.rangeMode == rangeMode);
    }

    [Serializable]
    public class Entry
    {
        public RangeMode rangeMode;
        public Sprite icon;
    }
}
