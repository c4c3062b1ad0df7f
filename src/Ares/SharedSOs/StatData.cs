/*
 * Serialized definition of a stat: name, replacement string and description keys, an accent color,
 * two sized icon references and a primary-stat flag. Whether it is a core stat is decided from its
 * Guid. The Key properties return the stored strings unchanged.
 */
using System;
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
    [LocTable("SoStatDataStringTable")]
    public sealed class StatData : BaseData, INameable, IDescribeable
    {
        [SerializeField] [Localize(false)] private string statName = string.Empty;
        [SerializeField] private Color accentColor = Color.clear;
        [SerializeField] private AssetReferenceSprite assetAddressIcon24;
        [SerializeField] private AssetReferenceSprite assetAddressIcon32;
        [SerializeField] [Localize(false)] private string replacementString = string.Empty;
        [SerializeField] [Header("Primary stats require the following fields to be set")] private bool isPrimaryStat;
        [SerializeField] [Description] [Localize(false)] private string description = string.Empty;

        public string NameKey => statName;
        public string ReplacementStringKey => replacementString;
        public string DescriptionKey => description;
        /// <summary>
        /// Yields the reference's runtime key when that key is a string; an unset reference or a
        /// non-string key gives an empty string.
        /// </summary>
        public string AssetAddressIcon24 => assetAddressIcon24?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIcon32 => assetAddressIcon32?.RuntimeKey as string ?? string.Empty;
        public Color Color => accentColor;

        public bool IsCoreStat()
        {
            // Delegates to StatDataGuids using this asset's Guid, so no serialized field affects
            // the result.
            return StatDataGuids.IsCoreStat(Guid);
        }

        public bool IsPrimaryStat()
        {
            return isPrimaryStat;
        }
    }
}
