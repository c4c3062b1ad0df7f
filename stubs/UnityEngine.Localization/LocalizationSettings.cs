// Stand-in for Unity Localization's settings and string database (the game's string tables are Unity Localization assets, not in the tree): the text of an entry is its key, followed by the values it fills in; a locale is selected from the start.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Localization.Settings
{
    public static partial class LocalizationSettings
    {
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        public static Locale SelectedLocale { get; set; } = new Locale { name = "en" };
    }

    public partial class LocalizedStringDatabase
    {
        /// <summary>
        /// Every table and locale reads alike: "key", or "key value value...".
        /// </summary>
        public string GetLocalizedString(string tableReference, string tableEntryReference, IList<object> arguments = null, string localeCode = null)
        {
            if (arguments == null || arguments.Count == 0)
            {
                return tableEntryReference;
            }
            return tableEntryReference + " " + string.Join(" ", arguments.Select(argument => argument?.ToString()));
        }
    }
}

namespace UnityEngine.Localization
{
    public partial class Locale : ScriptableObject
    {
    }
}
