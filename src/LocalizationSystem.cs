using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace LansaLix
{
    public static class LocalizationSystem
    {
        /// <summary>
        /// The client's texts by string-table key, read from Unity Localization's string
        /// database.
        /// </summary>
        public sealed class State : State.IReadonly
        {
            /// <summary>
            /// The text of the key with the named values it fills in.
            /// </summary>
            public string Localize(string key, params (string name, string value)[] args)
            {
                var localizedString = new LocalizedString(string.Empty, key);
                foreach ((string name, string value) in args)
                {
                    localizedString[name] = new StringVariable { Value = value };
                }
                return localizedString.GetLocalizedString();
            }

            /// <summary>
            /// The text of the key from the table, filled with the arguments and the context,
            /// in the locale (the selected one when null). safe: a missing key gives an empty
            /// text.
            /// </summary>
            public string Localize(string key, IList<object> arguments, object context, bool safe, string localeCode)
            {
                if (safe && string.IsNullOrEmpty(key))
                {
                    return string.Empty;
                }
                var allArguments = new List<object>(arguments ?? new object[0]);
                if (context != null)
                {
                    allArguments.Add(context);
                }
                return LocalizationSettings.StringDatabase.GetLocalizedString(string.Empty, key, allArguments, localeCode);
            }

            public interface IReadonly
            {
                string Localize(string key, params (string name, string value)[] args);

                string Localize(string key, IList<object> arguments, object context, bool safe, string localeCode);
            }
        }
    }

    public static class LocalizationSystemHelper
    {
        /// <summary>
        /// The key's text, or an empty text for a missing key.
        /// </summary>
        public static string LocalizeSafe(LocalizationSystem.State.IReadonly localizationRo, string key)
        {
            return localizationRo.Localize(key, null, null, true, null);
        }
    }
}
