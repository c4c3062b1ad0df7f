/*
 * Groups SuperlativeData assets under a localized display name, with a flag marking the set as
 * run-scoped; the list is returned as stored, under a read-only type.
 */
namespace LansaLix.Ares.SharedSOs
{
    using System.Collections.Generic;
    using LansaLix.Ares;
    using LansaLix.SharedDataLoader;
    using UnityEngine;

    [CreateAssetMenu(fileName = "SuperlativeSetData", menuName = "Artemis/SuperlativeSetData")]
    public sealed class SuperlativeSetData: BaseData, INameable
    {
        [SerializeField,Localize] string displayName = string.Empty;
        [SerializeField] bool isRunSet;
        /// <summary>
        /// Order as authored in the inspector; nothing here checks for null or duplicate entries.
        /// </summary>
        [SerializeField] List<SuperlativeData> superlatives = new List<SuperlativeData>();
        
        public string NameKey => displayName;
        public bool IsRunSet => isRunSet;
        public IReadOnlyList<SuperlativeData> Superlatives => superlatives;
    }
}
