/*
 * Wraps a serialized list of ability guid strings picked from AbilityData assets; the property
 * returns the live list itself, not a copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class AbilityGuidListData
    {
        [SerializeField, ScriptableObjectToGuidList("Ability", typeof(AbilityData))]
        private List<string> abilityEntries = new List<string>();

        public List<string> AbilityEntries => abilityEntries;
    }
}
