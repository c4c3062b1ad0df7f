using System;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// An AI action that casts an ability.
    /// </summary>
    public sealed partial class AIAction
    {
        [SerializeField] private AIActionAbility ability;

        /// <summary>
        /// Returns false when no ability is assigned, and the out value is then null.
        /// </summary>
        public bool TryGetAbility(out AIActionAbility abilityAction)
        {
            abilityAction = ability;
            return ability != null;
        }
    }

    [Serializable]
    public sealed class AIActionAbility
    {
        [SerializeField] private AbilityData abilityData;

        public AbilityData GetAbility() => abilityData;
    }
}
