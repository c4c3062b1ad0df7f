using System;
using System.Collections.Generic;
using LansaLix.Ares;
using UnityEngine;
using UnityEngine.Localization;

namespace LansaLix
{
    /// <summary>
    /// How each rarity is named in the UI.
    /// </summary>
    [CreateAssetMenu(fileName = "RarityVisualData", menuName = "Artemis/Display/RarityVisualData")]
    public sealed class RarityVisualData : ScriptableObject
    {
        [Serializable]
        public sealed class Entry
        {
            public RarityType rarityType;
            public LocalizedString nameKey = new LocalizedString();
        }

        [SerializeField] private List<Entry> entries = new List<Entry>();

        /// <summary>
        /// Null for a rarity with no entry.
        /// </summary>
        public LocalizedString GetNameKey(RarityType rarityType)
        {
            return entries.Find(e => e.rarityType == rarityType)?.nameKey;
        }
    }
}
