/*
 * Serializable status effect entries that carry a stack count and a primary-attribute flag, plus a
 * wrapper class holding a list of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class StatusEffectEntryData : IEquipmentAttribute
    {
        [SerializeField]
        private StatusEffectData statusEffect;
        
        public StatusEffectData StatusEffectData
        {
            get { return statusEffect; }
        }
        
        /// <summary>
        /// Reads Guid from the assigned effect, so an effect must be assigned before this property
        /// is used.
        /// </summary>
        public string StatusEffectDataId
        {
            get { return statusEffect.Guid; }
        }
        
        /// <summary>
        /// Min(1) keeps the serialized value at 1 or more in the inspector, and the default is also
        /// 1.
        /// </summary>
        [SerializeField, Min(1)]
        private int stackCount = 1;
        
        public int StackCount
        {
            get { return stackCount; }
        }
        
        /// <summary>
        /// Unlike StatEntryData, which asks its stat, this flag is a stored field with no setter in
        /// this type.
        /// </summary>
        [SerializeField, ReadOnly]
        private bool isPrimaryAttribute;
        
        public bool IsPrimaryAttribute
        {
            get { return isPrimaryAttribute; }
        }
    }

    [System.Serializable]
    public sealed class StatusEffectEntryListData
    {
        [SerializeField]
        private List<StatusEffectEntryData> statusEffectEntries = new List<StatusEffectEntryData>(); 
        /// <summary>
        /// Returns the list itself, so callers can add or remove entries in place.
        /// </summary>
        public List<StatusEffectEntryData> StatusEffectEntries { get { return statusEffectEntries; } }
    }
}
