/*
 * Holds one helper-data entry and an optional status effect that gates it. Callers read the helper
 * data directly, and use TryGetRequiredToUnlockStatusEffectData to learn whether a gating effect
 * is assigned.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [System.Serializable]
    public sealed class AbilityAdditionalHelperDataWrapper
    {
        [SerializeField]
        private HelperData helperData;
        [SerializeField, Tooltip("This helperData will only be shown if this StatusEffectData is null or is currently applied to the unit doing the drafting")]
        private StatusEffectData requiredToUnlockStatusEffectData;

        public HelperData GetHelperData()
        {
            return helperData;
        }
        
        /// <summary>
        /// The out value is always written, even when the method returns false. A false result
        /// means no gating effect is assigned.
        /// </summary>
        public bool TryGetRequiredToUnlockStatusEffectData(out StatusEffectData value)
        {
            value = requiredToUnlockStatusEffectData;
            return value != null;
        }
    }
}
