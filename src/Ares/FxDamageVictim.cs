/*
 * Drives a damage-hit effect on a unit. Binding picks the size-specific asset root from the unit's
 * size. Spawn and Despawn keep the visuals root hidden, and Play reveals it before handing off to
 * the base controller's play. Visuals therefore stay off from Spawn until Play is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxDamageVictim")]
    public sealed class FxDamageVictim : FxController
    {
        [Header("Visuals")]
        [Tooltip("Root for embedded visual assets")]
        [SerializeField, AssertNotNull]
        private Transform visualsRoot = null;

        [Tooltip("Optional Assets for Small sized Units should be embedded under this root (toggled on when spawned)")]
        [SerializeField, AssertNotNull, Space]
        private Transform smallAssetsRoot = null;

        [Tooltip("Optional Assets for Medium sized Units are embedded under this root (toggled on when spawned)")]
        [SerializeField, AssertNotNull]
        private Transform mediumAssetsRoot = null;

        [Tooltip("Optional Assets for Large sized Units are embedded under this root (toggled on when spawned)")]
        [SerializeField, AssertNotNull]
        private Transform largeAssetsRoot = null;

        [Tooltip("Optional Assets for XLarge sized Units are embedded under this root (toggled on when spawned)")]
        [SerializeField, AssertNotNull]
        private Transform extraLargeAssetsRoot = null;

        [Tooltip("Optional Assets for XXLarge sized Units are embedded under this root (toggled on when spawned)")]
        [SerializeField, AssertNotNull]
        private Transform extraExtraLargeAssetsRoot = null;

        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove entries change this
        /// component's list.
        /// </summary>
        public List<ActionData> TempActionDataTypeFilters => tempActionDataTypeFilters;
        private List<ActionData> tempActionDataTypeFilters = new List<ActionData>();

        public override void BindEntityController(WorldUnitController unitCtrl, FxHandle handle)
        {
            // Each of the five roots is active only when its size equals the unit's size, so at
            // most one size root is on. A size outside these five leaves all of them off.
            smallAssetsRoot.gameObject.SetActive(unitCtrl.GenericSize == GenericEntitySize.Small);
            mediumAssetsRoot.gameObject.SetActive(unitCtrl.GenericSize == GenericEntitySize.Medium);
            largeAssetsRoot.gameObject.SetActive(unitCtrl.GenericSize == GenericEntitySize.Large);
            extraLargeAssetsRoot.gameObject.SetActive(unitCtrl.GenericSize == GenericEntitySize.ExtraLarge);
            extraExtraLargeAssetsRoot.gameObject.SetActive(unitCtrl.GenericSize == GenericEntitySize.ExtraExtraLarge);

            // The size roots are already toggled when the base binding runs.
            BindEntityControllerInternal(unitCtrl, handle);
        }

        public override void Spawn(bool isVisible)
        {
            // The null check skips the toggle when the field is unassigned, so spawning still
            // proceeds.
            if (visualsRoot != null)
            {
                // Visuals start hidden on spawn, so nothing shows until Play activates them.
                visualsRoot.gameObject.SetActive(false);
            }

            SpawnInternal(isVisible);
        }

        public override void Despawn(bool isVisible)
        {
            if (visualsRoot != null)
            {
                visualsRoot.gameObject.SetActive(false);
            }
           
            // Despawn also leaves the visuals hidden, so a reused instance starts from the same
            // hidden state.
            DespawnInternal(isVisible);
        }

        public override void Play()
        {
            if (visualsRoot != null)
            {
                // Visuals are enabled before PlayInternal, so they are already active when the
                // base play starts.
                visualsRoot.gameObject.SetActive(true);                
            }
           
            PlayInternal();
        }
    }
}
