/*
 * Answers whether a collection item's localized text contains a search term, building that text
 * once per item Guid and reusing it on later queries. Equipment text joins name, description,
 * primary-attribute stat names and vestige set names, one per line; abilities use name and
 * description only. Entries are never refreshed, so cached text stays in the language it was built
 * in until Clear is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LansaLix.Ares;

namespace LansaLix
{
    public sealed class CollectionSearchCache
    {
        /// <summary>
        /// Keyed by Guid alone, so equipment and abilities share one map and whichever builder runs
        /// first for a Guid decides its text.
        /// </summary>
        private Dictionary<string, string> itemTextToSearch = new Dictionary<string, string>();

        public void Clear()
        {
            itemTextToSearch.Clear();
        }

        public bool HasSearchTerm(EquipmentData equipmentData, string searchTerm, LocalizationSystem.State.IReadonly localizationRo)
        {
            return HasSearchTermInternal(equipmentData, searchTerm, localizationRo, CreateTextToSearchEquipment);
        }

        public bool HasSearchTerm(AbilityData abilityData, string searchTerm, LocalizationSystem.State.IReadonly localizationRo)
        {
            return HasSearchTermInternal(abilityData, searchTerm, localizationRo, CreateTextToSearchNameAndDescription);
        }

        private bool HasSearchTermInternal<T>(T baseData, string searchTerm, LocalizationSystem.State.IReadonly localizationRo, Func<T, LocalizationSystem.State.IReadonly, string> createTextToSearchFn)
            where T : BaseData
        {
            if (!itemTextToSearch.TryGetValue(baseData.Guid, out var textToSearch))
            {
                textToSearch = createTextToSearchFn.Invoke(baseData, localizationRo);
                itemTextToSearch[baseData.Guid] = textToSearch;
            }

            // Ordinal, case-insensitive substring match, so an empty search term matches every
            // item. Fields are joined by line breaks, so a term spanning two fields does not
            // match.
            return textToSearch.Contains(searchTerm, StringComparison.OrdinalIgnoreCase);
        }

        private static string CreateTextToSearchNameAndDescription<T>(T data, LocalizationSystem.State.IReadonly localizationRo)
            where T : INameable, IDescribeable
        {
            // The pooled builder is returned when the using block ends, so the string is taken
            // inside it.
            using(GenericPools.GetStringBuilder(out StringBuilder sb))
            {
                sb.AppendLine(LocalizationSystemHelper.LocalizeSafe(localizationRo, data.NameKey));
                sb.AppendLine(LocalizationSystemHelper.LocalizeSafe(localizationRo, data.DescriptionKey));
                return sb.ToString();
            }
        }

        private static string CreateTextToSearchEquipment(EquipmentData equipmentData, LocalizationSystem.State.IReadonly localizationRo)
        {
            using(GenericPools.GetStringBuilder(out StringBuilder sb))
            {
                sb.AppendLine(LocalizationSystemHelper.LocalizeSafe(localizationRo, equipmentData.NameKey));
                sb.AppendLine(LocalizationSystemHelper.LocalizeSafe(localizationRo, equipmentData.DescriptionKey));

                // Only primary attributes add their stat name; other stat entries are not
                // searchable.
                foreach (StatEntryData statEntry in equipmentData.GetEquipmentAttributeStatEntries())
                {
                    if (statEntry.IsPrimaryAttribute)
                    {
                        sb.AppendLine(LocalizationSystemHelper.LocalizeSafe(localizationRo, statEntry.StatData.NameKey));
                    }
                }

                foreach (VestigeSetData setData in equipmentData.GetVestigeSetDatas())
                {
                    sb.AppendLine(LocalizationSystemHelper.LocalizeSafe(localizationRo, setData.NameKey));
                }

                return sb.ToString();
            }
        }
    }
}
