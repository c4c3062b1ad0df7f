/*
 * Serialized list of condition display entries, each pairing an icon sprite with a description
 * format string.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using UnityEngine;

[CreateAssetMenu(fileName = "ConditionDisplayData", menuName = "Artemis/Display/ConditionDisplayData")]
public class ConditionDisplayData : ScriptableObject
{
    [SerializeField] private List<Entry> entries = new();

    [Serializable]
    public class Entry
    {
        public Sprite icon;
        public string descriptionFormat;
    }
}
