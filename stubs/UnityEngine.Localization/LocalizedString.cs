// Stand-in for Unity Localization's LocalizedString (the Localization package is not rebuilt): a reference to a string-table entry with the arguments and named variables it fills in; its text comes from the string database stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization
{
    [Serializable]
    public partial class LocalizedString
    {
        [SerializeField] private string tableReference = string.Empty;
        [SerializeField] private string tableEntryReference = string.Empty;
        [NonSerialized] private readonly List<KeyValuePair<string, IVariable>> variables = new List<KeyValuePair<string, IVariable>>();

        public LocalizedString()
        {
        }

        public LocalizedString(string tableReference, string tableEntryReference)
        {
            this.tableReference = tableReference;
            this.tableEntryReference = tableEntryReference;
        }

        public IList<object> Arguments { get; set; }
        public bool IsEmpty => string.IsNullOrEmpty(tableEntryReference);

        public IVariable this[string name]
        {
            get => variables.FirstOrDefault(variable => variable.Key == name).Value;
            set
            {
                variables.RemoveAll(variable => variable.Key == name);
                variables.Add(new KeyValuePair<string, IVariable>(name, value));
            }
        }

        /// <summary>
        /// The arguments, then the variables as name=value.
        /// </summary>
        public string GetLocalizedString()
        {
            var arguments = new List<object>(Arguments ?? (IList<object>)Array.Empty<object>());
            arguments.AddRange(variables.Select(variable => (object)$"{variable.Key}={variable.Value.GetSourceValue()}"));
            return LocalizationSettings.StringDatabase.GetLocalizedString(tableReference, tableEntryReference, arguments);
        }
    }
}
