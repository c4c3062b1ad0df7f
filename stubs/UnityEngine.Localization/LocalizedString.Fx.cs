// Stand-in for Unity's Localization package (not served by a registry): a localized string names its table entry, and there are no tables, so its text is the entry's key; a locale is selected from the start.
using System;

namespace UnityEngine.Localization
{
    [Serializable]
    public partial class LocalizedString
    {
        public string TableEntryReference;

        public string GetLocalizedString() => TableEntryReference;
    }

    public partial class Locale : ScriptableObject
    {
    }
}

namespace UnityEngine.Localization.Settings
{
    public static partial class LocalizationSettings
    {
        public static Locale SelectedLocale { get; set; } = new Locale { name = "en" };
    }
}
