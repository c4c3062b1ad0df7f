/*
 * An asset that holds status effect ids as strings and exposes them only as a read-only
 * collection, so callers can count or enumerate them but not index them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares {
    public sealed class StatusEffectListData : BaseData {
        [ScriptableObjectToGuidList("Items", typeof(StatusEffectData))]
        [SerializeField]
        private List<string> items = new List<string>();

        public IReadOnlyCollection<string> Items {
            get { return items; }
        }
    }
}
