/*
 * A pooled visual effect component that the effects system initialises, spawns, binds to a world
 * entity, plays and despawns for reuse. Init may collect the effect's particle systems. Binding
 * records the entity's handle, its fx state controller and a transform to follow, and places the
 * effect on that transform plus offsetRoot. Play starts the chosen timeline and any tracked
 * particles, and PlayDelayed defers that to a later update. Each update from either the effects
 * system or the views system starts a delayed play that has come due and moves the effect onto its
 * followed transform. Despawn cancels pending play, clears particles and unbinds everything, and
 * IsSpawned makes repeated spawns or despawns do nothing.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// What an effect can be bound to, so the effects system can bind an effect to any world
    /// entity's controller.
    /// </summary>
    public interface IFxController
    {
        /// <summary>
        /// One overload per kind of world entity controller; FxController sends each to the same
        /// binding step, with that controller's own fx state controller and transform.
        /// </summary>
        void BindEntityController(WorldUnitController unitController, FxHandle handle);
        void BindEntityController(WorldInteractableController iactController, FxHandle handle);
        void BindEntityController(WorldPickupController pickupController, FxHandle handle);
        void BindEntityController(WorldLootController lootController, FxHandle handle);
        void BindEntityController(WorldTotemController totemController, FxHandle handle);
    }

    /// <summary>
    /// What an effect does when the effects system first sets it up.
    /// </summary>
    [Flags]
    public enum OnCreateBehavior
    {
        /// <summary>
        /// With None, ParticleSystems is left as it was (null after deinit), so Play, Stop and
        /// IsPlaying skip particles entirely.
        /// </summary>
        None = 0,
        /// <summary>
        /// The particle systems under the effect are collected, to be played, stopped and waited
        /// for with it.
        /// </summary>
        TrackChildParticleSystems = 1,
    }

    /// <summary>
    /// An effect instance the effects system spawns from a pool, binds to a world entity, plays
    /// and releases. It plays its timeline (the override timeline when that is set up) and, when
    /// set up to, its particle systems; it counts as playing while either does. Spawn, Despawn,
    /// Play, Stop and Kill are overridden by the kinds of effect, which call the Internal
    /// versions for the shared work.
    /// </summary>
    [AddComponentMenu("")]
    public class FxController : MonoBehaviour, IFxController, IHasUnityObjectNullCheck, INotificationReceiver
    {
        /// <summary>
        /// Returned by Director, which kinds of effect may override to supply a different director.
        /// </summary>
        [SerializeField] private PlayableDirector timeline;
        /// <summary>
        /// Only exposed through DefaultDespawnMode; nothing in this class copies it into
        /// DespawnMode.
        /// </summary>
        [SerializeField] private FxDespawnMode defaultDespawnMode = FxDespawnMode.AutoRelease;
        /// <summary>
        /// Only IsPlaying reads this; tracked particles are still played and stopped as usual.
        /// </summary>
        [SerializeField, Tooltip("Playing ends with the timeline, whatever the particles still do")] private bool isPlayingIgnoresParticles;
        /// <summary>
        /// Added to the followed transform's position both at bind time and on each update.
        /// </summary>
        [SerializeField, Tooltip("Offset from the bound entity's position")] protected Vector3 offsetRoot;

        /// <summary>
        /// Started by PlayDelayed, polled in UpdateControllerInternal, and stopped by Kill and
        /// Despawn.
        /// </summary>
        private ExpirationTimer playDelayTimer = new ExpirationTimer(false);

        /// <summary>
        /// Given anew each time the effects system spawns the instance, so handles to its earlier
        /// spawns no longer find it.
        /// </summary>
        public int SpawnId { get; set; }
        /// <summary>
        /// These are set by whoever spawns the effect; this class only stores them.
        /// </summary>
        public int ReplayId { get; set; }
        /// <summary>
        /// Real seconds since startup from the replay system's clock, taken once per spawn and kept
        /// until the next spawn.
        /// </summary>
        public float SpawnTime { get; private set; }
        public int SpawnSimFrame { get; set; }
        public PredictionId PredictionId { get; set; }
        public FxAssetCategory AssetType { get; set; }
        public Guid128Handle AssetGuidHandle { get; set; }
        public FxAssetTag AssetTag { get; set; }
        public FxDespawnMode DespawnMode { get; set; }
        public FxDespawnMode DefaultDespawnMode => defaultDespawnMode;
        public string DebugName => name;

        public bool IsVfxInitialized { get; private set; }
        /// <summary>
        /// Guards SpawnInternal and DespawnInternal so that a second spawn or a second despawn in a
        /// row does nothing.
        /// </summary>
        public bool IsSpawned { get; private set; }
        /// <summary>
        /// True from PlayDelayed until Play, Kill or Despawn clears it.
        /// </summary>
        public bool IsWaitingToPlay { get; private set; }
        public bool IsPlayingIgnoresParticles => isPlayingIgnoresParticles;

        public VisualEffectsSystem.State.IFxRequest VfxRequest { get; private set; }
        /// <summary>
        /// Null unless init ran with TrackChildParticleSystems, and set back to null on deinit.
        /// </summary>
        public ParticleSystem[] ParticleSystems { get; private set; }

        /// <summary>
        /// Set by every bind path and reset to EntityHandle.InvalidEntity on unbind.
        /// </summary>
        public EntityHandle BoundViewerEntityHandle { get; private set; }
        /// <summary>
        /// Only the WorldUnitController overload sets this; the other bind paths leave it as it
        /// was.
        /// </summary>
        public WorldUnitController BoundUnitController { get; private set; }
        public IDataViewerFxStateController BoundViewerFxStateController { get; private set; }
        public CinemachineVirtualCamera BoundCamera { get; private set; }

        /// <summary>
        /// The transform the effect follows, if any.
        /// </summary>
        public Transform FxControllerAttachmentTransform { get; set; }

        public Vector3 AudioEventPosition { get; set; }

        /// <summary>
        /// Each position is used only while the matching transform is null.
        /// </summary>
        public Vector3 TargetingPositionOrigin { get; set; }
        public Vector3 TargetingPositionDestination { get; set; }
        public Transform TargetingTransformOrigin { get; set; }
        public Transform TargetingTransformDestination { get; set; }
        public TargetInfo.IReadonly FxTargetingInfo { get; private set; }

        public virtual PlayableDirector Director => timeline;
        /// <summary>
        /// Null here, so GetValidDirector falls back to Director unless a kind of effect overrides
        /// this.
        /// </summary>
        public virtual PlayableDirector OverrideDirector => null;

        /// <summary>
        /// Reads the object's own active flag, so an effect under an inactive parent still reports
        /// visible.
        /// </summary>
        public bool IsVisible => gameObject.activeSelf;

        public virtual void SetVisible(bool isVisible) => gameObject.SetActive(isVisible);

        /// <summary>
        /// Both directors are checked even when only one was played. Example: the timeline has
        /// ended but one particle system is still alive; this is true, and false if
        /// isPlayingIgnoresParticles is set.
        /// </summary>
        public virtual bool IsPlaying => IsDirectorPlaying() || IsOverrideDirectorPlaying() || (!isPlayingIgnoresParticles && IsParticleSystemPlaying());

        #region Lifecycle

        /// <summary>
        /// The base passes no OnCreateBehavior, so particles are not tracked; kinds that want them
        /// call OnVfxSystemInitInternal with the flag.
        /// </summary>
        public virtual void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest = null, VisualEffectsSystem.Components comps = null)
        {
            OnVfxSystemInitInternal(fxRequest, comps);
        }

        public virtual void VfxSystemDeinitController()
        {
            OnVfxSystemDeinitInternal();
        }

        protected void OnVfxSystemInitInternal(VisualEffectsSystem.State.IFxRequest fxRequest, VisualEffectsSystem.Components comps, OnCreateBehavior behavior = OnCreateBehavior.None)
        {
            VfxRequest = fxRequest;
            if ((behavior & OnCreateBehavior.TrackChildParticleSystems) != 0)
            {
                var found = new List<ParticleSystem>();
                // Passing true includes inactive children as well as any particle system on this
                // object itself.
                GetComponentsInChildren(true, found);
                ParticleSystems = found.ToArray();
            }
            IsVfxInitialized = true;
        }

        protected void OnVfxSystemDeinitInternal()
        {
            VfxRequest = null;
            ParticleSystems = null;
            IsVfxInitialized = false;
        }

        /// <summary>
        /// activate becomes the initial visibility; Play later activates the object regardless.
        /// </summary>
        public virtual void Spawn(bool activate = true)
        {
            SpawnInternal(activate);
        }

        protected void SpawnInternal(bool isVisible)
        {
            // A repeated spawn keeps the first SpawnTime and does not change visibility.
            if (IsSpawned)
            {
                return;
            }
            IsSpawned = true;
            SpawnTime = ReplaySystem.UnityTime.Time.realtimeSinceStartup;
            gameObject.SetActive(isVisible);
        }

        public virtual void Despawn(bool alsoDisableAllRenderers = true)
        {
            DespawnInternal(alsoDisableAllRenderers);
        }

        /// <summary>
        /// Stops playback and unbinds the effect; with alsoDisableAllRenderers the effect is also
        /// hidden at once.
        /// </summary>
        protected void DespawnInternal(bool alsoDisableAllRenderers)
        {
            // Despawning an effect that is not spawned skips the stop and unbind steps too.
            if (!IsSpawned)
            {
                return;
            }
            // Clearing the pending play first stops the next update from calling Play on the
            // despawned effect.
            IsWaitingToPlay = false;
            playDelayTimer.StopTimer();
            // StopEmittingAndClear removes live particles at once, unlike the StopEmitting default
            // of Stop and Kill, which lets them fade.
            StopInternal(ParticleSystemStopBehavior.StopEmittingAndClear);
            UnbindEntityController();
            UnbindCamera();
            UnbindTargetingParamsInternal();
            IsSpawned = false;
            // With false the object stays active, though its particles were already cleared.
            if (alsoDisableAllRenderers)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void Play()
        {
            PlayInternal();
        }

        /// <summary>
        /// Plays the override timeline when it is set up, the default one otherwise, and the
        /// particle systems.
        /// </summary>
        protected void PlayInternal()
        {
            // Cleared so that a pending delayed play does not restart the effect on the next
            // update.
            IsWaitingToPlay = false;
            // The object is activated before playing, whatever visibility Spawn set.
            gameObject.SetActive(true);
            PlayableDirector director = GetValidDirector();
            if (director != null)
            {
                // Rewinds to the start, so replaying a running effect restarts its timeline.
                director.time = 0;
                director.Play();
            }
            if (ParticleSystems != null)
            {
                foreach (ParticleSystem particleSystem in ParticleSystems)
                {
                    particleSystem.Play();
                }
            }
        }

        /// <summary>
        /// The effect plays once the delay has passed, on the effects system's update.
        /// </summary>
        public virtual void PlayDelayed(float delaySecs)
        {
            // Nothing plays until UpdateControllerInternal runs, so one of the two update entry
            // points must be called for the delay to end.
            IsWaitingToPlay = true;
            playDelayTimer.StartTimer(delaySecs);
        }

        /// <summary>
        /// Unlike Kill, Stop leaves IsWaitingToPlay and the timer alone, so a pending delayed play
        /// still fires afterwards.
        /// </summary>
        public virtual void Stop()
        {
            StopInternal();
        }

        protected void StopInternal(ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // Both directors are stopped, whichever one GetValidDirector chose to play.
            Director?.Stop();
            OverrideDirector?.Stop();
            StopParticleSystems(behavior);
        }

        /// <summary>
        /// Ends the effect's playback, leaving emitted particles to finish.
        /// </summary>
        public virtual void Kill(ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            KillInternal(behavior);
        }

        protected void KillInternal(ParticleSystemStopBehavior behavior)
        {
            // Cancels a pending delayed play as well as stopping playback.
            IsWaitingToPlay = false;
            playDelayTimer.StopTimer();
            StopInternal(behavior);
        }

        public virtual void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            VfxSystemUpdateControllerInternal(comps, deltaTime);
        }

        /// <summary>
        /// Starts a delayed play when its time comes, and keeps the effect on the transform it
        /// follows.
        /// </summary>
        protected void VfxSystemUpdateControllerInternal(VisualEffectsSystem.Components comps, float deltaTime)
        {
            // Both update entry points do the same work, so an effect driven by either system
            // still gets delayed play and following.
            UpdateControllerInternal();
        }

        public virtual void ViewsSystemUpdateController(ViewsSystem.Components comps, float deltaTime)
        {
            ViewsSystemUpdateControllerInternal(comps, deltaTime);
        }

        protected void ViewsSystemUpdateControllerInternal(ViewsSystem.Components comps, float deltaTime)
        {
            UpdateControllerInternal();
        }

        private void UpdateControllerInternal()
        {
            if (IsWaitingToPlay && playDelayTimer.IsTimerExpired())
            {
                // Calls the virtual Play, so a kind's override runs, not just PlayInternal.
                Play();
            }
            if (FxControllerAttachmentTransform != null)
            {
                // Example: a followed transform at (1, 0, 2) with offsetRoot (0, 1.5, 0) places
                // the effect at (1, 1.5, 2) on every update.
                SetFxPosition(FxControllerAttachmentTransform.position + offsetRoot);
            }
        }

        #endregion

        #region Binding

        public virtual void BindEntityController(WorldUnitController unitController, FxHandle handle) => BindEntityControllerInternal(unitController, handle);
        public virtual void BindEntityController(WorldInteractableController iactController, FxHandle handle) => BindEntityControllerInternal(iactController, handle);
        public virtual void BindEntityController(WorldPickupController pickupController, FxHandle handle) => BindEntityControllerInternal(pickupController, handle);
        public virtual void BindEntityController(WorldLootController lootController, FxHandle handle) => BindEntityControllerInternal(lootController, handle);
        public virtual void BindEntityController(WorldTotemController totemController, FxHandle handle) => BindEntityControllerInternal(totemController, handle);

        /// <summary>
        /// Only the unit overload also stores the controller itself, in BoundUnitController.
        /// </summary>
        protected void BindEntityControllerInternal(WorldUnitController unitController, FxHandle handle)
        {
            BoundUnitController = unitController;
            BindEntityInternal(unitController.EntityHandle, unitController.UnitFxStateController, unitController.transform);
        }

        protected void BindEntityControllerInternal(WorldInteractableController iactController, FxHandle handle) => BindEntityInternal(iactController.EntityHandle, iactController.InteractableFxStateController, iactController.transform);
        protected void BindEntityControllerInternal(WorldPickupController pickupController, FxHandle handle) => BindEntityInternal(pickupController.EntityHandle, pickupController.PickupFxStateController, pickupController.transform);
        protected void BindEntityControllerInternal(WorldLootController lootController, FxHandle handle) => BindEntityInternal(lootController.EntityHandle, lootController.LootFxStateController, lootController.transform);
        protected void BindEntityControllerInternal(WorldTotemController totemController, FxHandle handle) => BindEntityInternal(totemController.EntityHandle, totemController.TotemFxStateController, totemController.transform);

        /// <summary>
        /// Binds to the entity's visuals alone, without its controller.
        /// </summary>
        public virtual void BindEntityFxStateController(IDataViewerFxStateController viewerFxStateController, FxHandle handle)
        {
            // Uses the fx state controller's own EntityHandle and RootTransform;
            // BoundUnitController is not touched.
            BindEntityFxStateControllerInternal(viewerFxStateController);
        }

        protected void BindEntityFxStateControllerInternal(IDataViewerFxStateController viewerFxStateController)
        {
            BindEntityInternal(viewerFxStateController.EntityHandle, viewerFxStateController, viewerFxStateController.RootTransform);
        }

        /// <summary>
        /// Shared by every bind path; later calls overwrite the earlier binding.
        /// </summary>
        private void BindEntityInternal(EntityHandle entityHandle, IDataViewerFxStateController fxStateController, Transform attachment)
        {
            BoundViewerEntityHandle = entityHandle;
            BoundViewerFxStateController = fxStateController;
            FxControllerAttachmentTransform = attachment;
            // Places the effect at once instead of waiting for the next update to follow the
            // transform.
            SetFxPosition(attachment.position + offsetRoot);
            BindEntityControllerToTimeline();
        }

        public virtual void UnbindEntityController()
        {
            UnbindEntityControllerInternal();
        }

        protected void UnbindEntityControllerInternal()
        {
            // The timeline hook runs before the fields are cleared, so overrides can still read
            // the bound entity.
            UnbindEntityControllerFromTimeline();
            BoundViewerEntityHandle = EntityHandle.InvalidEntity;
            BoundUnitController = null;
            BoundViewerFxStateController = null;
            FxControllerAttachmentTransform = null;
        }

        /// <summary>
        /// Hook for kinds that bind the entity into their timeline tracks; empty here.
        /// </summary>
        protected virtual void BindEntityControllerToTimeline()
        {
        }

        protected virtual void UnbindEntityControllerFromTimeline()
        {
        }

        /// <summary>
        /// True once the bound entity has left the world state, or when the effect is bound to
        /// none.
        /// </summary>
        public bool IsBoundEntityInvalid(WorldState.IReadonly worldStateRo)
        {
            // IsInvalid short-circuits, so the world state is not queried for an unbound effect.
            return BoundViewerEntityHandle.IsInvalid || !worldStateRo.GetEntityDBRo().GetHasEntity(BoundViewerEntityHandle);
        }

        public virtual void BindCamera(CinemachineVirtualCamera setCamera, CinemachineBrain worldCameraBrain = null)
        {
            BindCameraInternal(setCamera, worldCameraBrain);
        }

        protected void BindCameraInternal(CinemachineVirtualCamera setCamera, CinemachineBrain worldCameraBrain)
        {
            // Only the virtual camera is kept; worldCameraBrain is not stored here.
            BoundCamera = setCamera;
        }

        public virtual void UnbindCamera()
        {
            UnbindCameraInternal();
        }

        protected void UnbindCameraInternal()
        {
            BoundCamera = null;
        }

        #endregion

        #region Targeting

        public virtual void BindTargetingParams(Vector3 originPosition, Vector3 targetPosition)
        {
            BindTargetingParamsInternal(originPosition, targetPosition);
        }

        protected void BindTargetingParamsInternal(Vector3 originPosition, Vector3 targetPosition)
        {
            TargetingPositionOrigin = originPosition;
            TargetingPositionDestination = targetPosition;
        }

        /// <summary>
        /// Protected only, so FxTargetingInfo is set by kinds of effect; unbinding clears it.
        /// </summary>
        protected void BindTargetingInfoInternal(TargetInfo.IReadonly targetInfo)
        {
            FxTargetingInfo = targetInfo;
        }

        /// <summary>
        /// Run by Despawn, so a pooled instance reused later starts with zero positions and no
        /// targeting transforms.
        /// </summary>
        protected void UnbindTargetingParamsInternal()
        {
            TargetingPositionOrigin = Vector3.zero;
            TargetingPositionDestination = Vector3.zero;
            TargetingTransformOrigin = null;
            TargetingTransformDestination = null;
            FxTargetingInfo = null;
        }

        /// <summary>
        /// Each end follows its transform when one is set, and is the bound position otherwise.
        /// </summary>
        public void GetTargetingEndpoints(out Vector3 startPosition, out Vector3 endPosition)
        {
            startPosition = GetTargetingStartPosition();
            endPosition = GetTargetingEndPosition();
        }

        /// <summary>
        /// Example: with TargetingTransformOrigin set, its current position is returned even if
        /// TargetingPositionOrigin was bound too.
        /// </summary>
        public Vector3 GetTargetingStartPosition() => TargetingTransformOrigin != null ? TargetingTransformOrigin.position : TargetingPositionOrigin;

        public Vector3 GetTargetingEndPosition() => TargetingTransformDestination != null ? TargetingTransformDestination.position : TargetingPositionDestination;

        #endregion

        #region Placement

        /// <summary>
        /// World-space position and rotation of this object.
        /// </summary>
        public Vector3 GetFxPosition() => transform.position;

        public void SetFxPosition(Vector3 position) => transform.position = position;

        public void SetFxRotation(Quaternion rotation) => transform.rotation = rotation;

        public virtual void SetGenericFxSize(GenericEntitySize size)
        {
        }

        #endregion

        #region Playback

        /// <summary>
        /// A director with no playable asset counts as invalid, so Play skips it.
        /// </summary>
        public bool IsDirectorValid() => Director != null && Director.playableAsset != null;

        public bool IsDirectorPlaying() => Director != null && Director.state == PlayState.Playing;

        public bool IsOverrideDirectorPlaying() => OverrideDirector != null && OverrideDirector.state == PlayState.Playing;

        /// <summary>
        /// The override timeline when it is set up, the default one otherwise.
        /// </summary>
        public PlayableDirector GetValidDirector()
        {
            // Example: if the override director exists but has no asset and the default one has an
            // asset, the default director is returned.
            if (OverrideDirector != null && OverrideDirector.playableAsset != null)
            {
                return OverrideDirector;
            }
            // Null when neither director is usable; PlayInternal then plays only particles.
            return IsDirectorValid() ? Director : null;
        }

        public bool IsParticleSystemPlaying()
        {
            if (ParticleSystems != null)
            {
                foreach (ParticleSystem particleSystem in ParticleSystems)
                {
                    // IsAlive is true while a system emits or still has live particles; the loop
                    // stops at the first one.
                    if (particleSystem.IsAlive())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void StopParticleSystems(ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            if (ParticleSystems != null)
            {
                foreach (ParticleSystem particleSystem in ParticleSystems)
                {
                    // Passing true also stops each system's child systems.
                    particleSystem.Stop(true, behavior);
                }
            }
        }

        /// <summary>
        /// The first marker of type T on the director's timeline.
        /// </summary>
        public bool GetMarker<T>(PlayableDirector director, out IMarker marker) where T : IMarker
        {
            // Searches output tracks in the order the timeline gives them and returns the first
            // marker of type T; any other asset type yields false.
            if (director != null && director.playableAsset is TimelineAsset timelineAsset)
            {
                foreach (TrackAsset track in timelineAsset.GetOutputTracks())
                {
                    foreach (IMarker candidate in track.GetMarkers())
                    {
                        if (candidate is T)
                        {
                            marker = candidate;
                            return true;
                        }
                    }
                }
            }
            marker = null;
            return false;
        }

        public void SetPlaybackSpeed(PlayableDirector director, double speed)
        {
            // When the director's graph has no root playable nothing changes; otherwise the root's
            // speed scales playback, e.g. 2.0 plays twice as fast.
            if (director != null && director.playableGraph != null && director.playableGraph.GetRootPlayableCount() > 0)
            {
                director.playableGraph.GetRootPlayable(0).SetSpeed(speed);
            }
        }

        /// <summary>
        /// A speed of 1.0 is normal playback.
        /// </summary>
        public void ResetPlaybackSpeed(PlayableDirector director) => SetPlaybackSpeed(director, 1.0);

        /// <summary>
        /// The INotificationReceiver entry point, forwarding to the virtual hook so that kinds of
        /// effect can react to markers.
        /// </summary>
        public void OnNotify(Playable origin, INotification notification, object context) => OnNotifyTimelineMarker(origin, notification, context);

        /// <summary>
        /// Told of the notification markers the effect's timeline passes.
        /// </summary>
        public virtual void OnNotifyTimelineMarker(Playable origin, INotification notification, object context)
        {
        }

        /// <summary>
        /// Empty hook that channeled status effect kinds may override with the new stack count.
        /// </summary>
        public virtual void OnChanneledStatusEffectChange(int currentStackCount, WorldUnitController targetUnitController = null)
        {
        }

        #endregion
    }
}
