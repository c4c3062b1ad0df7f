using System;
using System.Collections.Generic;
using System.Reflection;
using LansaLix.SharedDataLoader;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace LansaLix
{
    public static partial class LocalizationHelper
    {
        public static void SetIntVariable(this LocalizeStringEvent locEvent, string name, int value)
        {
            locEvent.StringReference[name] = new IntVariable { Value = value };
            locEvent.RefreshString();
        }

        public static void SetLongVariable(this LocalizeStringEvent locEvent, string name, long value)
        {
            locEvent.StringReference[name] = new LongVariable { Value = value };
            locEvent.RefreshString();
        }

        /// <summary>
        /// Points the event at the key in the string table of the data type (its LocTable).
        /// </summary>
        public static void SetLocalization(LocalizeStringEvent locEvent, string key, Type dataType, bool useSmallTextFont = false)
        {
            string tableName = dataType.GetCustomAttribute<LocTableAttribute>(true)?.TableName ?? string.Empty;
            locEvent.StringReference = new LocalizedString(tableName, key);
        }

        /// <summary>
        /// An argument the text fills in; refresh shows the text again with it.
        /// </summary>
        public static void AddArgument(LocalizeStringEvent locEvent, object argument, bool refresh)
        {
            locEvent.StringReference.Arguments ??= new List<object>();
            locEvent.StringReference.Arguments.Add(argument);
            if (refresh)
            {
                locEvent.RefreshString();
            }
        }

        /// <summary>
        /// With the override on, an event with no text to show hands its listeners an empty text.
        /// </summary>
        public static void SetEmptyTextOverride(this LocalizeStringEvent locEvent, bool isEnabled)
        {
            if (isEnabled && locEvent.StringReference.IsEmpty)
            {
                locEvent.OnUpdateString.Invoke(string.Empty);
            }
        }

        /// <summary>
        /// The string-table key of a run type's display name, by its matchmaking pool.
        /// </summary>
        public static string ToRunTypeLocTableEntryKey(PartySystem.State.MatchmakingPool pool)
        {
            return "RunType_" + pool;
        }
    }
}
