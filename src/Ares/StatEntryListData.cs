/*
 * Wraps a list of stat entries. StatEntries returns the mutable list itself, so callers edit it in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class StatEntryListData
    {
        [SerializeField]
        private List<StatEntryData> statEntries = new List<StatEntryData>(); 
        public List<StatEntryData> StatEntries { get {return statEntries;}}
    }
}
