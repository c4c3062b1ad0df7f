/*
 * Pairs a status effect with a replacement target description, exposing the target only through
 * its read-only view.
 */
using System;
using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class AbilityMutationUpgrade
    {
        [SerializeField]
        private StatusEffectData statusEffectThatAppliesUpgrade;

        [SerializeField]
        private TargetInfo replacementTargetInfo;

        public StatusEffectData StatusEffectThatAppliesUpgrade => statusEffectThatAppliesUpgrade;
        public TargetInfo.IReadonly ReplacementTargetInfoRo => replacementTargetInfo;

        /// <summary>
        /// Leaves both fields unset, as for an instance filled in by serialization.
        /// </summary>
        public AbilityMutationUpgrade()
        {
        }

        /// <summary>
        /// Builds an upgrade in code, assigning both fields directly without validation.
        /// </summary>
        public AbilityMutationUpgrade(StatusEffectData setStatusEffectThatAppliesUpgrade, TargetInfo setReplacementTargetInfo)
        {
            statusEffectThatAppliesUpgrade = setStatusEffectThatAppliesUpgrade;
            replacementTargetInfo = setReplacementTargetInfo;
        }
    }
}
