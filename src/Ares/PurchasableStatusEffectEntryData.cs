/*
 * Links a player record variable to a status effect. Both fields are marked AssertNotNull, are set
 * only through serialization, and are exposed read-only.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class PurchasableStatusEffectEntryData
    {
        [SerializeField, AssertNotNull]
        private PlayerRecordVariableData playerRecord;
		public PlayerRecordVariableData PlayerRecord
		{
			get {return playerRecord;}
		}
        [SerializeField, AssertNotNull]
        private StatusEffectData statusEffectData;
        public StatusEffectData StatusEffectData
        {
            get {return statusEffectData;}
        }
    }
}
