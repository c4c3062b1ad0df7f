/*
 * A designer-edited asset listing, for each difficulty tier, the colors and sprites the UI uses.
 * Lookups scan the list by the tier's Guid or by its tier number and skip entries with no tier
 * set. GetFirstOrDefault gives the list's first entry for callers that need any entry.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// How each ranked difficulty tier looks in the UI.
    /// </summary>
    [CreateAssetMenu(fileName = "DifficultyTierVisualData", menuName = "Artemis/Display/DifficultyTierVisualData")]
    public sealed class DifficultyTierVisualData : ScriptableObject
    {
        [SerializeField] private List<DifficultyTierVisualEntry> entries = new List<DifficultyTierVisualEntry>();

        public bool TryGetEntryForDifficultyTier(string difficultyTierGuid, out DifficultyTierVisualEntry entry)
        {
            // Find returns the first match, so when two entries share a tier the earlier one wins;
            // with no match entry is null and the method returns false.
            entry = entries.Find(e => e.difficultyTier != null && e.difficultyTier.Guid == difficultyTierGuid);
            return entry != null;
        }

        public bool TryGetEntryForDifficultyTier(int tierNumber, out DifficultyTierVisualEntry entry)
        {
            entry = entries.Find(e => e.difficultyTier != null && e.difficultyTier.TierNumber == tierNumber);
            return entry != null;
        }

        public DifficultyTierVisualEntry GetFirstOrDefault()
        {
            // Null when the list is empty.
            return entries.Count > 0 ? entries[0] : null;
        }
    }

    [Serializable]
    public sealed class DifficultyTierVisualEntry
    {
        public DifficultyTierData difficultyTier;
        public bool isUnrankedOrLegendary;
        public Color rankLabelColor = Color.white;
        public Color profileBgColor = Color.white;
        public Sprite runDetailsSprite;
        public Sprite runDetailsEmblem;
        public Sprite runDetailsFrame;
        public Sprite runStartEmblem;
        public Sprite runStartFrame;
        public Sprite hudRunRingSprite;
        public Sprite hudRankSprite;
        public Sprite partyIconSprite;
        public Sprite profileRimSprite;
    }
}
