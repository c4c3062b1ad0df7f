/*
 * Links a localization text key to a list of player record conditions. TextKey returns the raw
 * serialized key, which starts as an empty string rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class PlayerRecordConditionalText
    {
        [SerializeField]
        private List<PlayerRecordCondition> conditions = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> Conditions
        {
            get { return conditions; }
        }
        [SerializeField, Localize(false)]
        private string text = string.Empty;
        public string TextKey
        {
            get { return text; }
        }
    }
}
