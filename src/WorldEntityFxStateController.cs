using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The visual states of a world entity: the states slotted on it, which are on, and its
    /// attachment points. A state turned on without PersistentActivation plays for its slotted
    /// duration; a persistent one stays on until turned off.
    /// </summary>
    public partial class WorldEntityFxStateController : MonoBehaviour, IDataViewerFxStateController
    {
        [Serializable]
        public sealed class FxStateSlot
        {
            public FxState state;
            public float duration;
        }

        [Serializable]
        public sealed class ConstraintLocation
        {
            public FxConstraintLocationOption location;
            public Transform transform;
        }

        [SerializeField] private List<FxStateSlot> fxStates = new List<FxStateSlot>();
        [SerializeField] private List<ConstraintLocation> constraintLocations = new List<ConstraintLocation>();

        /// <summary>
        /// Each active state with the time left to play, infinite for persistent ones.
        /// </summary>
        private readonly Dictionary<FxState, float> activeStates = new Dictionary<FxState, float>();
        private VisualEffectsSystem.State.IFxRequest vfxRequest;
        private FxHandle motionFxHandle;

        public EntityHandle EntityHandle { get; set; }
        public string DebugName => name;
        public Transform RootTransform => transform;
        public bool IsVfxInitialized { get; private set; }
        public bool IsSpawned { get; private set; }

        /// <summary>
        /// Cleared while the entity is being taken out of the world, so its intro is not played
        /// again.
        /// </summary>
        public bool CanSpawn { get; set; } = true;

        public bool IsOutroStateActive => IsFxStateActive(FxState.Outro) || IsFxStateActive(FxState.Died);

        public void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest)
        {
            vfxRequest = fxRequest;
            IsVfxInitialized = true;
        }

        /// <summary>
        /// States with a duration run out here.
        /// </summary>
        public void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            using (GenericPools.GetList(out List<FxState> ended))
            {
                using (GenericPools.GetList(out List<FxState> active, activeStates.Keys))
                {
                    foreach (FxState state in active)
                    {
                        float left = activeStates[state] - deltaTime;
                        activeStates[state] = left;
                        if (left <= 0f)
                        {
                            ended.Add(state);
                        }
                    }
                }
                foreach (FxState state in ended)
                {
                    activeStates.Remove(state);
                }
            }
        }

        public bool HasFxState(FxState state) => fxStates.Exists(slot => slot.state == state);

        /// <summary>
        /// A state not slotted on the entity is not turned on; the intro also marks the entity
        /// spawned, whether or not it has one.
        /// </summary>
        public void ActivateFxState(FxState state, PredictionId predictionId, FxStateOption options)
        {
            if (state == FxState.Intro)
            {
                IsSpawned = true;
            }
            FxStateSlot slot = fxStates.Find(candidate => candidate.state == state);
            if (slot == null)
            {
                return;
            }
            if ((options & FxStateOption.ExclusiveActivation) != 0)
            {
                activeStates.Clear();
            }
            activeStates[state] = (options & FxStateOption.PersistentActivation) != 0 ? float.PositiveInfinity : slot.duration;
        }

        public void DeactivateFxState(FxState state) => activeStates.Remove(state);

        public bool IsFxStateActive(FxState state) => activeStates.ContainsKey(state);

        public bool IsFxStatePlaying(FxState state) => activeStates.TryGetValue(state, out float left) && left > 0f;

        public bool TryGetFxConstraintLocation(FxConstraintLocationOption location, out Transform locationTransform)
        {
            if (location == FxConstraintLocationOption.Self)
            {
                locationTransform = transform;
                return true;
            }
            ConstraintLocation found = constraintLocations.Find(candidate => candidate.location == location);
            locationTransform = found?.transform;
            return locationTransform != null;
        }

        public void RegisterMotionFxInstance(FxHandle handle) => motionFxHandle = handle;

        /// <summary>
        /// The entity's ability coordinators follow its events.
        /// </summary>
        public void NotifyEcsEvent(Event ev, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            if (vfxRequest == null)
            {
                return;
            }
            using (var coordinators = vfxRequest.GetActiveFxInstancesEnumerator<FxAbilityCoordinator>())
            {
                while (coordinators.MoveNext(EntityHandle))
                {
                    coordinators.Current.NotifyEcsEvent(ev, worldStateRo, assetLibrary);
                }
            }
        }
    }

    public partial class WorldUnitFxStateController : WorldEntityFxStateController
    {
        [SerializeField] private string assetTargetingFx = string.Empty;

        /// <summary>
        /// The unit's own targeting effect, if it has one.
        /// </summary>
        public string AssetTargetingFx => assetTargetingFx;
    }

    public partial class WorldTotemFxStateController : WorldEntityFxStateController
    {
        [SerializeField] private string assetCustomTargetingFx = string.Empty;

        public string AssetCustomTargetingFx => assetCustomTargetingFx;
    }

    /// <summary>
    /// An interactable's visuals, which also show its interaction states.
    /// </summary>
    public partial class WorldInteractableFxStateController : WorldEntityFxStateController
    {
        [SerializeField] private List<InteractionState> interactionStates = new List<InteractionState>();

        public WorldInteractableController InteractableController => GetComponentInParent<WorldInteractableController>();

        public bool HasFxState(uint interactionStateHandle) => interactionStates.Exists(state => state.GetHandle() == interactionStateHandle);
    }
}
