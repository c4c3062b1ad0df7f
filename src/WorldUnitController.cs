using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A unit of the world in the scene: its visuals, attachment points and animation, moved by
    /// the world state or, in cutscenes, by the effects.
    /// </summary>
    public partial class WorldUnitController : MonoBehaviour, IDataViewer
    {
        private readonly Dictionary<string, FxHandle> cosmeticFx = new Dictionary<string, FxHandle>();
        private FxHandle channeledVfx;
        protected Fix rotationWorldState;
        protected UnitContent unitContent;

        public EntityHandle EntityHandle { get; set; }

        /// <summary>
        /// While a cutscene moves the unit, the simulation does not.
        /// </summary>
        public virtual bool CutsceneMode { get; set; }
        public GenericEntitySize GenericSize { get; set; } = GenericEntitySize.Medium;
        public CharacterClassType AnimationClassType { get; set; }

        public WorldUnitFxStateController UnitFxStateController => GetComponentInChildren<WorldUnitFxStateController>(true);

        public AnimatorUpdater GetAnimatorUpdater() => GetComponentInChildren<AnimatorUpdater>(true);

        public FixVec3 GetEntityWorldPosition() => transform.position.ToFixVec3();

        public virtual void DeinitializeController()
        {
            EntityHandle = EntityHandle.InvalidEntity;
        }

        /// <summary>
        /// The simulation's position (x, y) is the ground's x, z. allowInterpolation: the unit may
        /// glide there; this one is placed at once.
        /// </summary>
        public virtual void SetEntityWorldPosition(FixVec2 setWorldPosition, bool allowInterpolation = false)
        {
            transform.position = new Vector3(setWorldPosition.X, transform.position.y, setWorldPosition.Y);
        }

        /// <summary>
        /// The rotation is about the vertical, 0 facing +z. Without interpolation the unit turns at
        /// once; with it, it turns at its next update.
        /// </summary>
        public virtual void SetEntityRotation(Fix rotation, bool allowInterpolation = false)
        {
            rotationWorldState = rotation;
            if (!allowInterpolation)
            {
                RotateTowardsWorldState(0f);
            }
        }

        public virtual void SetEntityScale(FixVec3 scale)
        {
            transform.localScale = new Vector3(scale.X, scale.Y, scale.Z);
        }

        protected void RotateTowardsWorldState(float dt)
        {
            float halfAngle = rotationWorldState.ToFloat() / 2f;
            transform.rotation = new Quaternion(0f, Mathf.Sin(halfAngle), 0f, Mathf.Cos(halfAngle));
        }

        /// <summary>
        /// Attachment points come from the unit's fx state controller; Self and a unit without one
        /// give the unit's root.
        /// </summary>
        public bool TryGetFxConstraintLocation(FxConstraintLocationOption location, out Transform locationTransform)
        {
            WorldUnitFxStateController fxStateController = UnitFxStateController;
            if (location != FxConstraintLocationOption.Self && fxStateController != null)
            {
                return fxStateController.TryGetFxConstraintLocation(location, out locationTransform);
            }
            locationTransform = transform;
            return true;
        }

        /// <summary>
        /// The time into the ability's animation at which the named animation event fires; false
        /// when the unit has no animator or the animation has no such event.
        /// </summary>
        public bool TryGetAbilityAnimationEventTime(AbilityAnimationTypeTag animationTag, string eventName, out float eventTime)
        {
            AnimatorUpdater animatorUpdater = GetAnimatorUpdater();
            if (animatorUpdater != null)
            {
                return animatorUpdater.TryGetAnimationEventTime(animationTag, eventName, out eventTime);
            }
            eventTime = 0f;
            return false;
        }

        /// <summary>
        /// One channeled effect at a time: a new one replaces the last.
        /// </summary>
        public void RegisterChanneledVfx(FxHandle handle) => channeledVfx = handle;

        public void UnregisterChanneledVfx() => channeledVfx.Invalidate();

        public void RegisterCosmeticFx(Ares.SharedSOs.CosmeticData cosmeticData, FxHandle handle) => cosmeticFx[cosmeticData.Guid] = handle;

        public void UnregisterCosmeticFx(Ares.SharedSOs.CosmeticData cosmeticData)
        {
            if (cosmeticData != null)
            {
                cosmeticFx.Remove(cosmeticData.Guid);
            }
        }

        /// <summary>
        /// The unit's visuals keep nothing per ability, so an upgrade changes nothing here.
        /// </summary>
        public void UpgradeAbility(string fromAbilityDataId)
        {
        }

        public void SetUnitWorldPositionForCutscene(FixVec2 worldPosition, bool isCutscene)
        {
            CutsceneMode = isCutscene;
            transform.position = worldPosition.FixVec2ToVector3();
        }

        /// <summary>
        /// Turns the unit about the vertical axis to face the position.
        /// </summary>
        public void SetUnitRotationToFaceForCutscene(Vector3 facePosition, bool isCutscene)
        {
            Vector3 direction = facePosition - transform.position;
            direction.y = 0f;
            if (direction != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }
    }

    public partial class WorldAIUnitController : WorldUnitController
    {
        private FxHandle targetingFxHandle;

        /// <summary>
        /// The unit's intent in the world state shows as its targeting guide, aimed with the
        /// intent's ability at the intent's position; without an intent the guide is let go of. The
        /// guide also goes once the unit has left the world.
        /// </summary>
        public void UpdateIntentTargetingFx(VisualEffectsSystem.State.IFxRequest fxRequest, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            if (!worldStateRo.GetAIActionIntentDBRo().TryGetIntent(EntityHandle, out _, out _, out _, out string abilityGuid, out FixVec2 targetPosition, out _, out _, out _, out _) ||
                !assetLibrary.TryGetData(abilityGuid, out AbilityData abilityData))
            {
                fxRequest.DespawnFx(ref targetingFxHandle);
                return;
            }
            if (!fxRequest.TryGetSpawnedFxInstance(targetingFxHandle, out FxTargetingController targetingFx))
            {
                if (!fxRequest.TrySpawnTargetingFx(this, PredictionId.Invalid, out targetingFxHandle) ||
                    !fxRequest.TryGetSpawnedFxInstance(targetingFxHandle, out targetingFx))
                {
                    return;
                }
                fxRequest.SetDespawnMode(targetingFxHandle, FxDespawnMode.InvalidEntityRelease);
            }
            targetingFx.SetAim(abilityData, targetPosition.FixVec2ToVector3());
        }
    }

    /// <summary>
    /// The unit the local player controls.
    /// </summary>
    public partial class WorldLocalPlayerUnitController : WorldPlayerUnitController, IDataViewerUnitPlayer
    {
        public override string DebugNetworkType { get => "LOCAL"; }

        public override void SetUnitWorldPositionWithMoveAnimation(FixVec2 setWorldPosition)
        {
            SetEntityWorldPosition(setWorldPosition, true);
        }
    }
}
