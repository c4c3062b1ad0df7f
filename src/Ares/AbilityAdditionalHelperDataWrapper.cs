/*
 * Pairs a helper entry with an optional status-effect gate, exposing the helper directly and the
 * gate through a try-style getter.
 */
using System;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class AbilityAdditionalHelperDataWrapper
    {
        [SerializeField] private HelperData helperData;

        [Tooltip("This helperData will only be shown if this StatusEffectData is null or is currently applied to the unit doing the drafting")]
        [SerializeField] private StatusEffectData requiredToUnlockStatusEffectData;

        public HelperData GetHelperData()
        {
            return helperData;
        }

        /// <summary>
        /// Returns true only when a gate status effect is assigned; a null field means the helper
        /// is not gated.
        /// </summary>
        public bool TryGetRequiredToUnlockStatusEffectData(out StatusEffectData value)
        {
            value = requiredToUnlockStatusEffectData;
            return value != null;
        }
    }
}
