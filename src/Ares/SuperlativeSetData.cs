/*
 * A named group of superlatives with a flag marking it as a run set. The list is handed out as the
 * same instance, typed as read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares {
    [CreateAssetMenu(fileName = "SuperlativeSetData", menuName = "Artemis/SuperlativeSetData")]
    public sealed class SuperlativeSetData : BaseData, INameable {
        [SerializeField]
        [Localize(isNew: false)]
        private string displayName = string.Empty;

        [SerializeField] 
        private bool isRunSet;

        /// <summary>
        /// Holds direct references to superlatives, in the order they were authored.
        /// </summary>
        [SerializeField]
        private List<SuperlativeData> superlatives = new List<SuperlativeData>();

        public string NameKey {
            get { return displayName; }
        }

        public bool IsRunSet {
            get { return isRunSet; }
        }
        
        public IReadOnlyList<SuperlativeData> Superlatives {
            get { return superlatives; }
        }
    }
}
