/*
 * Places and shows a one-shot impact effect for an ability. BindAbilityTargetParams faces the
 * effect from the ability origin toward its target, picks the impact point from the serialized
 * positioning option, and moves the audio event there. Spawn and Despawn keep the visuals root
 * inactive, and Play activates it after re-reading the instigator's locator.
 * OnChanneledStatusEffectChange lets the target-locator mode re-aim at a new target unit, and
 * SetGenericFxSize enables only the asset root that matches the entity size.
 */
using FMODUnity;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxAbilityImpact")]
    public sealed class FxAbilityImpact : FxAbility
    {
        /// <summary>
        /// Unity serializes enums by numeric value, and these values are not contiguous (1 is
        /// unused), so renumbering would change the option stored in existing assets.
        /// </summary>
        public enum PositioningOption
        {
            AtAbilityTargetedPosition = 0,
            AtInstigatorOriginPosition = 2,
            AtInstigatorOriginPositionLookOffset = 3,
            AtInstigatorConstraintLocator = 4,
            AtTargetedUnitPosition = 5,
            AtTargetedUnitConstraintLocator = 6,
        }

        public PositioningOption PositioningStyle => impactPositioningOption;

        /// <summary>
        /// Overriden to internally handle spawn specific details of this class
        /// </summary>
        public override void BindAbilityTargetParams(Vector3 abilityOriginPosition, Vector3 abilityTargetPosition, LansaLix.Ares.SharedSOs.TargetInfo.IReadonly targetInfo, VisualEffectsSystem.AbilityPlayedInfo.TargetUnitInfo targetedUnitData)
        {
            FxControllerAttachmentTransform = null;
            // Direction from origin to target, used both for the effect's rotation and for the
            // look-offset mode.
            Vector3 lookDirection = (abilityTargetPosition - abilityOriginPosition).normalized;
            Quaternion abilityOriginRotation = Quaternion.LookRotation(lookDirection);
            
            BindAbilityTargetParamsInternal(abilityOriginPosition, abilityTargetPosition, abilityOriginRotation, targetInfo);

            // Starts at the targeted position so the modes whose lookup fails fall back to it.
            Vector3 impactPosition = abilityTargetPosition;
            switch (impactPositioningOption)
            {
                case PositioningOption.AtAbilityTargetedPosition:
                    impactPosition = abilityTargetPosition;
                    break;
                case PositioningOption.AtInstigatorOriginPosition:
                    impactPosition = abilityOriginPosition;
                    break;
                case PositioningOption.AtInstigatorOriginPositionLookOffset:
                    // Example: origin (0,0,0), target (10,0,0) and offset 2 give an impact at
                    // (2,0,0), two units along the look direction whatever the target's distance.
                    impactPosition = abilityOriginPosition + lookDirection * impactPositionOffset;
                    break;
                case PositioningOption.AtInstigatorConstraintLocator:
                    // Here the locator position keeps its height; Play reads it again later and
                    // flattens y to zero.
                    if (!BoundViewerFxStateController.IsNullOrDestroyed() && BoundViewerFxStateController.TryGetFxConstraintLocation(constraintLocationRoot, out Transform constraintLocatorTransform))
                    {
                        impactPosition = constraintLocatorTransform.position;    
                    }
                    break;
                case PositioningOption.AtTargetedUnitPosition:
                    // If the targeted unit has no world position, the impact stays at the
                    // ability's targeted position.
                    if (targetedUnitData.TryGetTargetWorldPosition(out Vector3 targetedUnitPosition))
                    {
                        impactPosition = targetedUnitPosition;    
                    }
                    break;
                case PositioningOption.AtTargetedUnitConstraintLocator:
                    impactPosition = abilityTargetPosition;
                    if (targetedUnitData.controller != null)
                    {
                        // The transform is read only when the lookup succeeds; otherwise the
                        // impact stays at the targeted position.
                        if (targetedUnitData.controller.TryGetFxConstraintLocation(constraintLocationRoot, out Transform targetLocatorTransform))
                        {
                            impactPosition = targetLocatorTransform.position;
                        }
                    }
                    break;
            }

           // The audio event plays at the chosen impact point, not at the ability origin.
           AudioEventPosition = impactPosition;
           SetFxPosition(impactPosition);
           SetFxRotation(abilityOriginRotation);
        }

        public override void Spawn(bool isVisible = true)
        {
            if (visualsRoot != null)
            {
                // Visuals stay inactive after spawn, so a delayed impact shows nothing until Play.
                visualsRoot.gameObject.SetActive(false);
            }

            SpawnAbilityInternal(isVisible);
        }

        public override void Despawn(bool isVisible)
        {
            if (visualsRoot != null)
            {
                visualsRoot.gameObject.SetActive(false);
            }

            DespawnAbilityInternal(isVisible);
        }

        public override void Play()
        {
            // NOTE - because these impacts are being played in delayed sequence, 
            // the AtInstigatorConstraintLocator position may be out dated, so we check again when we're finally played
            if (impactPositioningOption == PositioningOption.AtInstigatorConstraintLocator)
            {
                if (!BoundViewerFxStateController.IsNullOrDestroyed() && BoundViewerFxStateController.TryGetFxConstraintLocation(constraintLocationRoot, out Transform constraintLocatorTransform))
                {
                    Vector3 constraintLocatorPosition = constraintLocatorTransform.position;
                    // Zeroing y puts the effect on the y = 0 plane below the locator rather than
                    // at the locator's height.
                    constraintLocatorPosition.y = 0f;
                    SetFxPosition(constraintLocatorPosition);    
                }
            }

            if (visualsRoot != null)
            {
                visualsRoot.gameObject.SetActive(true);
            }
            
            PlayAbilityInternal();
        }

        public override void SetGenericFxSize(GenericEntitySize size)
        {
            // Every root is toggled, so only the root matching the size stays active and
            // unassigned roots are skipped; a size other than these five turns all of them off.
            smallAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.Small);
            mediumAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.Medium);
            largeAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.Large);
            extraLargeAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.ExtraLarge);
            extraExtraLargeAssetsRoot?.gameObject.SetActive(size == GenericEntitySize.ExtraExtraLarge);
        }

        public override void OnChanneledStatusEffectChange(int currentStackCount, WorldUnitController targetUnitController = null)
        {
            // A null controller leaves the effect where it is.
            if (targetUnitController != null)
            {
                // Only AtTargetedUnitConstraintLocator can follow target
                switch (impactPositioningOption)
                {
                    case PositioningOption.AtAbilityTargetedPosition:
                    case PositioningOption.AtInstigatorOriginPosition:
                    case PositioningOption.AtInstigatorOriginPositionLookOffset:
                    case PositioningOption.AtInstigatorConstraintLocator:
                    case PositioningOption.AtTargetedUnitPosition:
                        return;
                    case PositioningOption.AtTargetedUnitConstraintLocator:
                        break;
                    default:
                        return;
                }

                // Falls back to the unit's own transform when the locator lookup fails; the
                // position is then set once from whichever transform was chosen.
                TargetingTransformDestination = targetUnitController.transform;
                if (targetUnitController.TryGetFxConstraintLocation(constraintLocationRoot, out Transform constraintLocatorTransform))
                {
                    TargetingTransformDestination = constraintLocatorTransform;
                }
                SetFxPosition(TargetingTransformDestination.position);
            }
        }

        /// <summary>
        /// FormerlySerializedAs lets assets that stored the value under the named key still load it
        /// into these fields.
        /// </summary>
        [FormerlySerializedAs("splashPositioningOption"), SerializeField] private PositioningOption impactPositioningOption;
        /// <summary>
        /// Only AtInstigatorOriginPositionLookOffset uses this, as a distance along the look
        /// direction, limited to 0 to 4 in the inspector.
        /// </summary>
        [FormerlySerializedAs("splashPositionOffset"), SerializeField, Tooltip(""), Range(0f, 4f)] private float impactPositionOffset;
        /// <summary>
        /// Held inactive from spawn until Play, and made inactive again at despawn.
        /// </summary>
        [Space, SerializeField, Tooltip("Root for embedded visual assets"), AssertNotNull] Transform visualsRoot;
        [Space, SerializeField, Tooltip("Optional Assets for Small sized Fx should be embedded under this root (toggled on when spawned)")] Transform smallAssetsRoot;
        [SerializeField, Tooltip("Optional Assets for Medium sized Fx are embedded under this root (toggled on when spawned)")] Transform mediumAssetsRoot;
        [SerializeField, Tooltip("Optional Assets for Large sized Fx are embedded under this root (toggled on when spawned)")] Transform largeAssetsRoot;
        [SerializeField, Tooltip("Optional Assets for XLarge sized Fx are embedded under this root (toggled on when spawned)")] Transform extraLargeAssetsRoot;
        [SerializeField, Tooltip("Optional Assets for XXLarge sized Fx are embedded under this root (toggled on when spawned)")] Transform extraExtraLargeAssetsRoot;
    }
}
