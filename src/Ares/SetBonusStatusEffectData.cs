/*
 * Refers to a status effect by a GUID string instead of an object reference, together with an
 * additive flag.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class SetBonusStatusEffectData
    {
        /// <summary>
        /// FormerlySerializedAs lets values serialized under the name statusEffectData load into
        /// this string field. ScriptableObjectToGuidList associates the string with
        /// StatusEffectData assets.
        /// </summary>
        [SerializeField, ScriptableObjectToGuidList("Set Bonus Status Effect", typeof(StatusEffectData)), FormerlySerializedAs("statusEffectData")]
        private string statusEffectGuid;
        public string StatusEffectGuid
        {
            get {return statusEffectGuid;}
        }
        
        [SerializeField]
        private bool isAdditive;
        public bool IsAdditive
        {
            get { return isAdditive; }
        }
    }
}
