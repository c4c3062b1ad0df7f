/*
 * Configures a unit effect with filters that describe which resource change, stat change or
 * special gameplay case it reacts to. Other code reads these filters through read-only properties.
 * When the effect is bound to a unit, it turns on only the asset root that matches the unit's
 * size, then finishes with the shared binding.
 */
using System;
using UnityEngine;

namespace LansaLix.Ares
{
    using FixedPointy;
    using LansaLix.Ares.SharedSOs;

    [AddComponentMenu("FxStatResource Change")]
    public class FxStatResourceChange : FxController
    {
        public enum AmountFilter
        {
            Increased,
            Decreased,
        }

        public enum ContextFilter
        {
            NONE,
            CooldownsReduced,
            AbilityCrit,
        }

        /// <summary>
        /// The amount, gameplay-context and source-entity filters apply to resource changes and
        /// stat changes alike. The sections below narrow the match to one resource type, one stat,
        /// or one special context.
        /// </summary>
        [SerializeField]
        [Header("Common Filters")]
        AmountFilter amountFilter;

        [SerializeField]
        GameplayChangeContext gameplayFilter;

        [SerializeField]
        EntityType sourceEntityFilter;

        [Header("Resource Change Filters")]
        [SerializeField]
        private ResourceType resourceType = ResourceType.NONE;

        [Header("Stat Change Filters")]
        [SerializeField]
        StatData statType;

        [Header("Special Case Filters")]
        [SerializeField]
        ContextFilter contextFilter;

        [Header("Visuals")]

        [SerializeField]
        [AssertNotNull]
        [Tooltip("Optional Assets for Small sized Units should be embedded under this root (toggled on when spawned)")]
        private Transform smallAssetsRoot;

        [SerializeField]
        [Tooltip("Optional Assets for Medium sized Units are embedded under this root (toggled on when spawned)")]
        [AssertNotNull]
        private Transform mediumAssetsRoot;

        [SerializeField]
        [AssertNotNull]
        [Tooltip("Optional Assets for Large sized Units are embedded under this root (toggled on when spawned)")]
        private Transform largeAssetsRoot;

        [SerializeField]
        [AssertNotNull]
        [Tooltip("Optional Assets for Extra Large sized Units are embedded under this root (toggled on when spawned)")]
        private Transform extraLargeAssetsRoot;

        public AmountFilter AmountChangedFilter { get { return amountFilter; } }
        public GameplayChangeContext GameplayContextFilter { get { return gameplayFilter; } }
        public EntityType SourceEntityFilter { get { return sourceEntityFilter; } }
        /// <summary>
        /// With no stat asset assigned this returns an empty string rather than null, so callers
        /// can compare GUIDs without a null check.
        /// </summary>
        public string StatGuid { get { return statType != null ? statType.Guid : string.Empty; } }
        public ResourceType ResourceChangedType { get { return resourceType; } }
        public ContextFilter CustomContextFilter { get { return contextFilter; } }

        /// <summary>
        /// Each root is compared against a different size value, so at most one root ends up
        /// active. For a Medium unit, only mediumAssetsRoot turns on. A size outside these four
        /// leaves all roots inactive. The roots are dereferenced directly, so each one must be
        /// assigned.
        /// </summary>
        public override void BindEntityController(WorldUnitController unitController, FxHandle handle)
        {
            smallAssetsRoot.gameObject.SetActive(unitController.GenericSize == GenericEntitySize.Small);
            mediumAssetsRoot.gameObject.SetActive(unitController.GenericSize == GenericEntitySize.Medium);
            largeAssetsRoot.gameObject.SetActive(unitController.GenericSize == GenericEntitySize.Large);
            extraLargeAssetsRoot.gameObject.SetActive(unitController.GenericSize == GenericEntitySize.ExtraLarge);

            // The shared binding runs only after the size-specific visuals are toggled.
            BindEntityControllerInternal(unitController, handle);
        }
    }
}
