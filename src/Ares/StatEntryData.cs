/*
 * Pairs a stat with an integer value, optionally linked to a status effect on the source, as an
 * IEquipmentAttribute.
 */
using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class StatEntryData : IEquipmentAttribute
    {
        [SerializeField, AssertNotNull]
        private StatData entryStatData;
        
        public StatData StatData
        {
            get { return entryStatData; }
        }
        
        [SerializeField]
        private int entryValue;
        
        public int Value
        {
            get { return entryValue; }
        }
        
        [SerializeField]
        private StatusEffectData sourceHasStatusEffect;
        
        /// <summary>
        /// Returns true and the effect when one is assigned. Otherwise it returns false with a null
        /// out value.
        /// </summary>
        public bool TryGetSourceHasStatusEffect(out StatusEffectData value)
        {
            bool result = sourceHasStatusEffect != null;
            value = sourceHasStatusEffect;
            return result;
        }
        
        /// <summary>
        /// Delegates to IsPrimaryStat on the assigned stat, so entryStatData must be set, as its
        /// AssertNotNull marks.
        /// </summary>
        public bool IsPrimaryAttribute
        {
            get { return entryStatData.IsPrimaryStat(); }
        }
    }
}
