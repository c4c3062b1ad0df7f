/*
 * Describes when and how an ActionData is applied: status-effect include and exclude filters,
 * target filtering, team alignment, a self-only flag, a selection type and an optional unlocking
 * status effect. On first request the two filter lists become guid sets, which callers can test
 * for membership and pair with the matching require-all flags. All other members are plain
 * getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public struct ActionDataWrapper
    {
        [SerializeField]
        private List<StatusEffectData> requiredStatusEffectFilter;

        [SerializeField]
        private bool requireAllIncludedStatuses;

        [SerializeField]
        private List<StatusEffectData> excludedStatusEffectFilter;

        [SerializeField]
        private bool requiresAllExcludedStatuses;

        [SerializeField]
        private TargetFilterMode targetFilterMode;

        [SerializeField]
        private bool selfOnly;

        [SerializeField]
        private ActionDataSelectionType actionDataSelectionType;

        [SerializeField]
        private TeamAlignment teamAlignment;

        [SerializeField, AssertNotNull]
        private ActionData actionData;

        [SerializeField]
        private bool visualizeInUI;

        [SerializeField, Tooltip("When a StatusEffectData is assigned, this action will not resolve unless the unit has this StatusEffect")]
        private StatusEffectData unlockedByStatusEffect;
        
        /// <summary>
        /// Lazily built guid caches that are not serialized; a copy of the struct made before the
        /// first getter call builds its own set, while a copy made afterwards shares the same set.
        /// </summary>
        private HashSet<string> includedStatusEffectsLookup;
        private HashSet<string> excludedStatusEffectsLookup;
        
        /// <summary>
        /// Builds the set once from the required list's Guid values and returns that same instance
        /// on later calls. A null list gives an empty set, and duplicate effects collapse to one
        /// guid. Edits to the list after the first call are not reflected.
        /// </summary>
        public HashSet<string> GetRequiredStatusEffectFilter()
        {
            if (includedStatusEffectsLookup == null)
            {
                includedStatusEffectsLookup = new HashSet<string>();
                if (requiredStatusEffectFilter != null)
                {
                    foreach (StatusEffectData statusEffectData in requiredStatusEffectFilter)
                    {
                        includedStatusEffectsLookup.Add(statusEffectData.Guid);
                    }
                }
            }
            return includedStatusEffectsLookup;
        }
        
        /// <summary>
        /// Same caching as GetRequiredStatusEffectFilter, applied to the excluded list.
        /// </summary>
        public HashSet<string> GetExcludedStatusEffectFilter()
        {
            if (excludedStatusEffectsLookup == null)
            {
                excludedStatusEffectsLookup = new HashSet<string>();
                if (excludedStatusEffectFilter != null)
                {
                    foreach (StatusEffectData statusEffectData in excludedStatusEffectFilter)
                    {
                        excludedStatusEffectsLookup.Add(statusEffectData.Guid);
                    }
                }
            }
            return excludedStatusEffectsLookup;
        }

        public bool RequiresAllIncludedStatuses => requireAllIncludedStatuses;
        public bool RequiresAllExcludedStatuses => requiresAllExcludedStatuses;
        
        public TargetFilterMode GetTargetFilterMode() => targetFilterMode;

        public bool GetSelfOnly() => selfOnly;
        public ActionDataSelectionType GetActionDataSelectionType() => actionDataSelectionType;

        public TeamAlignment GetTeamAlignment() => teamAlignment;
        public ActionData GetAction() => actionData;
        public bool GetVisualizeInUI() => visualizeInUI;
        public StatusEffectData GetUnlockedByStatusEffect() => unlockedByStatusEffect;
    }
}
