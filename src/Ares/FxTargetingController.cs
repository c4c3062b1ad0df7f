using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A targeting guide's effect on the unit or totem aiming.
    /// </summary>
    [AddComponentMenu("")]
    public class FxTargetingController : FxController
    {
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
