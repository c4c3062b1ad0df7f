using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A targeting guide's effect on the unit or totem aiming. Each update it drives the targeting
    /// element under it that takes the aimed ability's range mode, and hides the others: from its
    /// bound unit toward the aimed position, with the ability's targeting, the targeting state and
    /// the units of the world, telling it whether the aim is in range. A new ability or element
    /// builds the element's meshes anew.
    /// </summary>
    [AddComponentMenu("")]
    public class FxTargetingController : FxController
    {
        private readonly List<TargetingElement> targetingElements = new List<TargetingElement>();
        private readonly TargetElementInfo targetElementInfo = new TargetElementInfo();
        private AbilityData aimedAbility;
        private Vector3 aimedPosition;
        private TargetingElement shownElement;
        private string shownAbilityId;

        public override void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest = null, VisualEffectsSystem.Components comps = null)
        {
            base.VfxSystemInitController(fxRequest, comps);
            GetComponentsInChildren(true, targetingElements);
        }

        /// <summary>
        /// The ability aimed and where it is aimed; the guide follows from the next update.
        /// </summary>
        public void SetAim(AbilityData abilityData, Vector3 position)
        {
            aimedAbility = abilityData;
            aimedPosition = position;
        }

        public override void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            base.VfxSystemUpdateController(comps, deltaTime);
            TargetInfo.IReadonly targetInfo = aimedAbility != null ? aimedAbility.GetTargetInfo() : null;
            TargetingElement element = targetInfo != null && BoundUnitController != null ? targetingElements.Find(candidate => candidate.RangeModes.Contains(targetInfo.GetRangeMode())) : null;
            foreach (TargetingElement other in targetingElements)
            {
                if (other != element)
                {
                    other.SetActive(false);
                }
            }
            if (element == null)
            {
                shownElement = null;
                return;
            }
            element.SetActive(true);
            element.SetCurrentTargetRangeMode(targetInfo.GetRangeMode());

            TargetElementInfo info = targetElementInfo;
            info.abilityId = aimedAbility.Guid;
            info.targetingInfo = targetInfo;
            info.maxAbilityDistance = targetInfo.GetRangeRo().GetMaxRange().ToFloat();
            info.localPlayerEntityHandle = comps.networkSystemRo.LocalEntityHandleInWorld;
            WorldUnitController localPlayer = comps.entitiesSystem.GetWorldUnitController(info.localPlayerEntityHandle);
            info.localUnitPosition = localPlayer != null ? localPlayer.transform.position : Vector3.zero;
            info.positionOrigin = BoundUnitController.transform.position;
            info.pointerPos = aimedPosition;
            SetDestination(info, aimedPosition);
            info.isInRange = info.distanceToTargetPos <= info.maxAbilityDistance;
            Vector3 destination = aimedPosition;
            element.UpdateTargetParameters(BoundViewerEntityHandle, comps, info, ref destination);
            if (destination != aimedPosition)
            {
                SetDestination(info, destination);
            }
            BindTargetingParams(info.positionOrigin, info.positionDestination);

            if (element != shownElement || info.abilityId != shownAbilityId)
            {
                shownElement = element;
                shownAbilityId = info.abilityId;
                element.SetAbility(info);
            }
            else
            {
                element.UpdateAbility(info);
            }
            element.SetTargetingIsInRange(info.isInRange);
            element.UpdateRetargetFx();
        }

        private static void SetDestination(TargetElementInfo info, Vector3 destination)
        {
            info.positionDestination = destination;
            info.relativeTargetPos = destination - info.positionOrigin;
            info.toTargetPosDir = info.relativeTargetPos.normalized;
            info.distanceToTargetPos = info.relativeTargetPos.magnitude;
        }
    }

    /// <summary>
    /// The local player's targeting effect, sized to the units it aims at.
    /// </summary>
    [AddComponentMenu("")]
    public class FxTargetingControllerPlayer : FxTargetingController
    {
        /// <summary>
        /// The scale of a size class: 1 for Small, one more for each class up (Medium 2, Large 3...).
        /// </summary>
        public static Vector3 TryGetUnitSizeScale(GenericEntitySize size)
        {
            float scale = 1f + (int)size;
            return new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// The scale of the unit's size class, from its unit data; false when the unit has no data.
        /// </summary>
        public static bool TryGetUnitSizeScale(EntityHandle unitHandle, WorldState.IReadonly worldStateRo, SharedDataLoader.AssetLibrary assetLibrary, out Vector3 unitSizeScale, out GenericEntitySize size)
        {
            if (worldStateRo.GetScriptableObjectDBRo().TryGetGuid(unitHandle, out string unitDataGuid) &&
                assetLibrary.TryGetData(unitDataGuid, out UnitData unitData))
            {
                size = unitData.GetGenericSize();
                unitSizeScale = TryGetUnitSizeScale(size);
                return true;
            }
            size = GenericEntitySize.Medium;
            unitSizeScale = Vector3.one;
            return false;
        }
    }
}
