/*
 * Plays a cosmetic emote on a bound unit. It picks transition-in, emote and transition-out clips
 * for the unit's character class, falling back to universal clips. It queues them in order on its
 * own animation clip service, and can also run a timeline director and particle systems. Each view
 * update advances a small Idle/Playing/Stopping state machine. Playback is killed when the unit
 * moves or when clips, director and particles have all finished, and a completed stop raises a
 * cosmetic cancel event and hides the assets. Play does nothing until a unit is bound. A preview
 * mode temporarily changes particle size, vertical velocity, offset and root scale.
 */
using FixedPointy;
using UnityEngine;
using UnityEngine.Playables;
using LansaLix.Playables;
using LansaLix.EcsEventSystem;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxState Cosmetic Emote")]
    public class FxStateCosmeticEmote : FxStateCosmetic
    {
        public enum EmoteStyle
        {
            None,
            Dance,
            Emoji
        }

        public enum PlaybackState
        {
            Idle,
            Playing,
            Stopping
        }

        /// <summary>
        /// One set of the three clips played in sequence: entering the emote, the emote itself, and
        /// leaving it.
        /// </summary>
        [System.Serializable]
        public class EmoteAnimationData
        {
            public FxAnimData transitionInAnim;
            public FxAnimData emoteAnim;
            public FxAnimData transitionOutAnim;

            /// <summary>
            /// Shared fallback returned for class types that have no data of their own. No clips
            /// are assigned to it here, so the clip getters fall through to universalAnim.
            /// </summary>
            public static EmoteAnimationData NullData = new EmoteAnimationData();
        }

        [SerializeField]
        [Space]
        private float fadeTime = 0.2f;

        [Space]
        [SerializeField]
        [Tooltip("Optional styles used to flag special playback handling")]
        private EmoteStyle emoteStyle;

		[SerializeField]
        [Space]
        [Tooltip("Emote Animation suitable for any player rig")]
        EmoteAnimationData universalAnim = new EmoteAnimationData();

        [SerializeField]
        [Space]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC01 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC02 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC03 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC04 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC05 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC06 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC07 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC08 = new EmoteAnimationData();

        [SerializeField]
        [Tooltip("Optional Class specific Emote Animation")]
        EmoteAnimationData characterClassC09 = new EmoteAnimationData();

        public EmoteStyle Style { get { return emoteStyle; } }

        protected AnimationClipStateService animationServiceEmote = new AnimationClipStateService();

        /// <summary>
        /// True only when clips, director and particles have all finished. Particles count here
        /// even when IsPlayingIgnoresParticles would exclude them from IsPlaying.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return
                    animationServiceEmote.IsDonePlayingClips &&
                    !IsDirectorPlaying() &&
                    !IsParticleSystemPlaying();
            }
        }

        /// <summary>
        /// Reports zero while no clip plays, otherwise the service's output blend weight.
        /// </summary>
        public float EmoteBlendWeight
        {
            get
            {
                if (!animationServiceEmote.IsPlayingAnyClip)
                {
                    return 0f;
                }
                return animationServiceEmote.ServiceOutputBlendWeight;
            }
        }

        public AnimationClipStateService AnimationClipStateService { get { return animationServiceEmote; } }

        [HeaderAttribute("Preview Only Overrides")]
        [SerializeField]
        [Range(-1f, 1f)]
        [Tooltip("When previewing, adjust main ParticleSystem velocity")]
        float particleVelOverTimeYScale;

        [SerializeField]
        [Range(0.1f, 1f)]
        [Tooltip("When previewing, adjust main ParticleSystem start size")]
        float particleStartSizeScale;
        /// <summary>
        /// Holds the constant start size from before preview scaling, so leaving preview can
        /// restore it. It is set only when the start size is in Constant mode.
        /// </summary>
        float previousParticleStartSize;

        [SerializeField]
        [Tooltip("When previewing, add this adjustment to the OffsetRoot setting")]
        Vector3 previewOffset;
        [SerializeField]
        [Tooltip("When previewing, apply this adjustment to the root scale (ignored if set to zero)")]
        Vector3 previewParentScale;

        private bool isPreviewing = false;
        /// <summary>
        /// OnEnterPreviewMode runs only when the value actually changes. This keeps previewOffset
        /// from being added twice when true is set repeatedly.
        /// </summary>
        public bool IsPreviewMode
        {
            get { return isPreviewing; }
            set
            {
                if (isPreviewing != value)
                {
                    isPreviewing = value;
                    OnEnterPreviewMode(isPreviewing);
                }
            }
        }


        /// <summary>
        /// Only the first particle system is adjusted. Entering preview with a start size of 2 and
        /// a scale of 0.5 gives 1, and leaving restores 2. The particle module and curve values are
        /// copies, so each edited value is assigned back to take effect.
        /// </summary>
        private void OnEnterPreviewMode(bool isEntering)
        {

            if (ParticleSystems != null && ParticleSystems.Length > 0)
            {
                var main = ParticleSystems[0].main;
                var velOverLifetime = ParticleSystems[0].velocityOverLifetime;
                var curveY = velOverLifetime.y;
                var startSize = main.startSize;

                if (isEntering)
                {
                    // Adjust offset
                    offsetRoot = offsetRoot + previewOffset;

                    // Adjust speed
                    if (startSize.mode == ParticleSystemCurveMode.Constant)
                    {
                        previousParticleStartSize = startSize.constant;
                        startSize.constant = particleStartSizeScale * previousParticleStartSize;
                        main.startSize = startSize;
                    }
                    // The vertical velocity multiplier is replaced by the preview value, not
                    // scaled by it. Leaving preview sets it back to 1.
                    curveY.curveMultiplier = particleVelOverTimeYScale;
                }
                else
                {
                    // Adjust offset
                    offsetRoot = offsetRoot - previewOffset;

                    // Adjust speed
                    if (startSize.mode == ParticleSystemCurveMode.Constant)
                    {
                        startSize.constant = previousParticleStartSize;
                        main.startSize = startSize;
                    }
                    curveY.curveMultiplier = 1f;
                }
                // The edited curve copy has to be written back to the module, or the multiplier
                // change is lost.
                velOverLifetime.y = curveY;
            }

            // Adjust root scale

            var scale = Vector3.one;
            bool doSet = false;
            if (!Mathf.Approximately(previewParentScale.x, 0f))
            {
                scale.x = previewParentScale.x;
                doSet = true;
            }
            if (!Mathf.Approximately(previewParentScale.y, 0f))
            {
                scale.y = previewParentScale.y;
                doSet = true;
            }
            if (!Mathf.Approximately(previewParentScale.z, 0f))
            {
                scale.z = previewParentScale.z;
                doSet = true;
            }
            if (doSet)
            {
                transform.localScale = scale;
            }
        }

		void OnEnable()
		{
		}

		void OnDisable()
        {
		}

		/// <summary>
		/// A valid class-specific clip wins, otherwise the universal clip is returned. The
		/// universal clip may be invalid too, so callers still check IsValidClip.
		/// </summary>
		FxAnimData GetTransitionInAnimData()
        {
            EmoteAnimationData classData = GetClassAnimationData();
            if (classData.transitionInAnim.IsValidClip())
            {
                return classData.transitionInAnim;
            }
            return universalAnim.transitionInAnim;
        }

        FxAnimData GetTransitionOutAnimData()
        {
            EmoteAnimationData classData = GetClassAnimationData();
            if (classData.transitionOutAnim.IsValidClip())
            {
                return classData.transitionOutAnim;
            }
            return universalAnim.transitionOutAnim;
        }

        FxAnimData GetEmoteAnimData()
        {
            EmoteAnimationData classData = GetClassAnimationData();
            if (classData.emoteAnim.IsValidClip())
            {
                return classData.emoteAnim;
            }
            return universalAnim.emoteAnim;
        }

        /// <summary>
        /// C06_StarterClass maps to the C06 slot. Any unlisted class gets the empty NullData.
        /// </summary>
        EmoteAnimationData GetClassAnimationData()
        {
            switch (animationClassType)
            {
                case CharacterClassType.C01: return characterClassC01;
                case CharacterClassType.C02: return characterClassC02;
                case CharacterClassType.C03: return characterClassC03;
                case CharacterClassType.C04: return characterClassC04;
                case CharacterClassType.C05: return characterClassC05;
                case CharacterClassType.C06_StarterClass: return characterClassC06;
                case CharacterClassType.C07: return characterClassC07;
                case CharacterClassType.C08: return characterClassC08;
                case CharacterClassType.C09: return characterClassC09;
            }
            return EmoteAnimationData.NullData;
        }

        /// <summary>
        /// Clips are keyed by clip name. A name already present is skipped, so a clip shared by the
        /// class and universal data, or registered again after a class change, is added only once.
        /// </summary>
        void RegisterClipsWithService()
        {
            FxAnimData animDataIn = GetTransitionInAnimData();
            FxAnimData animDataEmote = GetEmoteAnimData();
            FxAnimData animDataOut = GetTransitionOutAnimData();

            if (animDataIn.IsValidClip() && !animationServiceEmote.HasState(animDataIn.clip.name))
            {
                animationServiceEmote.AddClip(animDataIn.clip, animDataIn.clip.name, animDataIn.clipWrapModeOverride);
            }
            if (animDataEmote.IsValidClip() && !animationServiceEmote.HasState(animDataEmote.clip.name))
            {
                animationServiceEmote.AddClip(animDataEmote.clip, animDataEmote.clip.name, animDataEmote.clipWrapModeOverride);
            }
            if (animDataOut.IsValidClip() && !animationServiceEmote.HasState(animDataOut.clip.name))
            {
                animationServiceEmote.AddClip(animDataOut.clip, animDataOut.clip.name, animDataOut.clipWrapModeOverride);
            }
        }

        protected AnimatorUpdater boundAnimatorUpdater;
        /// <summary>
        /// The class whose clips are currently registered. Play compares it with the unit's current
        /// class to decide whether to rebuild the service.
        /// </summary>
        protected CharacterClassType animationClassType;
        
        /// <summary>
        /// The unit's position when Play ran. Any later difference kills the emote.
        /// </summary>
        protected FixVec3 playedAtWorldPosition;

        protected PlaybackState currentState;

        /// <summary>
        /// The service is initialised only if the unit has an animator updater. Clip registration
        /// runs either way.
        /// </summary>
        public override void BindEntityController(WorldUnitController unitCtrlOwner, FxHandle handle)
        {
            base.BindEntityController(unitCtrlOwner, handle);

            boundAnimatorUpdater = unitCtrlOwner.GetAnimatorUpdater();
            if (boundAnimatorUpdater != null)
            {
                animationServiceEmote.Initialize(boundAnimatorUpdater, DebugName, 0);
            }
            animationClassType = unitCtrlOwner.AnimationClassType;

            RegisterClipsWithService();
        }

        /// <summary>
        /// The service is torn down before the shared unbind, and the updater reference is dropped.
        /// </summary>
        public override void UnbindEntityController()
        {
            boundAnimatorUpdater = null;
            animationServiceEmote.Deinitialize();

            UnbindEntityControllerInternal();
        }

        /// <summary>
        /// Stays inactive after Spawn, is activated by Play, and is deactivated again once a stop
        /// completes.
        /// </summary>
        [SerializeField]
        [Space]
        [AssertNotNull]
        Transform assetsRoot;

        [SerializeField]
        [AssertNotNull]
        [Tooltip("Timeline Director for Emotes that require specific custom sequencing for assets")]
        PlayableDirector optionalTimelineDirector;

        public override PlayableDirector Director { get { return optionalTimelineDirector; } }

        public override bool IsPlaying
        {
            get
            {
                if (animationServiceEmote.IsPlayingAnyClip)
                {
                    return true;
                }
                if (IsDirectorPlaying())
                {
                    return true;
                }
                if (!IsPlayingIgnoresParticles && IsParticleSystemPlaying())
                {
                    return true;
                }
                return false;
            }
        }

        public override void Spawn(bool isVisible = true)
        {
            base.Spawn(isVisible);

            // Hides the emote assets until Play activates them.
            if (assetsRoot != null)
            {
                assetsRoot.gameObject.SetActive(false);
            }
        }

        public override void Despawn(bool isVisible = true)
        {
            // Leaving preview first undoes the preview changes to particles, offset and scale
            // before the shared despawn.
            IsPreviewMode = false;
            base.Despawn(isVisible);
        }

        public override void Play()
        {
            // Without a bound unit there is no animator or position to use, so Play is a no-op.
            if (BoundUnitController == null)
            {
                return;
            }

            base.Play();

            if (assetsRoot != null)
            {
                // Turning the root off and then on re-runs OnDisable/OnEnable on the assets, so a
                // replay restarts them even if the root was still active.
                assetsRoot.gameObject.SetActive(false);
                assetsRoot.gameObject.SetActive(true);
            }

            if (Director != null && IsDirectorValid())
            {
                // Rewinds to the start so a replay begins from the beginning of the timeline.
                Director.time = 0;
                Director.Play();
            }

            // The unit's class may have changed since binding. The service is rebuilt against the
            // current animator updater, and the new class's clips are registered.
            if (BoundUnitController.AnimationClassType != animationClassType)
            {
                animationServiceEmote.Deinitialize();

                boundAnimatorUpdater = BoundUnitController.GetAnimatorUpdater();
                if (boundAnimatorUpdater != null)
                {
                    animationServiceEmote.Initialize(boundAnimatorUpdater, DebugName, 0);
                }
                animationClassType = BoundUnitController.AnimationClassType;

                RegisterClipsWithService();
            }

            FxAnimData animDataIn = GetTransitionInAnimData();
            FxAnimData animDataEmote = GetEmoteAnimData();
            FxAnimData animDataOut = GetTransitionOutAnimData();

            // The clips are queued as in, emote, then out, each with CompleteOthers so it waits
            // for the one before. An invalid clip is skipped: with only an emote clip valid, just
            // that clip plays.
            if (animDataIn.IsValidClip())
            {
                animDataIn.CrossFadeClipQueued(animationServiceEmote, fadeTime, QueueMode.CompleteOthers);
            }
            if (animDataEmote.IsValidClip())
            {
                animDataEmote.CrossFadeClipQueued(animationServiceEmote, fadeTime, QueueMode.CompleteOthers);
            }
            if (animDataOut.IsValidClip())
            {
                animDataOut.CrossFadeClipQueued(animationServiceEmote, fadeTime, QueueMode.CompleteOthers);
            }

            // Rewinds every registered clip after queuing, so a replay starts the clips from their
            // beginning.
            animationServiceEmote.RewindAllClips();

            playedAtWorldPosition = BoundUnitController.GetEntityWorldPosition();

            currentState = PlaybackState.Playing;
        }

        /// <summary>
        /// Particles stop emitting and clips fade out over fadeTime. The view update then waits in
        /// Stopping for them to end.
        /// </summary>
        public override void Kill(ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
        {
            StopParticleSystems(ParticleSystemStopBehavior.StopEmitting);

            animationServiceEmote.KillAllStates(fadeTime);

            currentState = PlaybackState.Stopping;
        }

        /// <summary>
        /// Does nothing when nothing is playing, so an idle emote stays Idle.
        /// </summary>
        public override void Stop()
        {
            if (!IsPlaying)
            {
                return;
            }

            StopInternal(ParticleSystemStopBehavior.StopEmitting);
            animationServiceEmote.StopAllStates();

            currentState = PlaybackState.Stopping;
        }

        /// <summary>
        /// Unlike Stop, this runs even when nothing is playing, and it clears particles that are
        /// already alive.
        /// </summary>
        public void StopImmediately()
        {
            StopInternal(ParticleSystemStopBehavior.StopEmittingAndClear);
            animationServiceEmote.StopAllStates();

            currentState = PlaybackState.Stopping;
        }

        public override void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest = null, VisualEffectsSystem.Components comps = null)
        {
            base.VfxSystemInitController(fxRequest, comps);
        }

        public override void VfxSystemDeinitController()
        {
            base.VfxSystemDeinitController();
            
        }

        /// <summary>
        /// Advances the playback state once per view update. Nothing happens while no unit is
        /// bound.
        /// </summary>
        public override void ViewsSystemUpdateController(ViewsSystem.Components comps, float deltaTime)
        {
            ViewsSystemUpdateControllerInternal(comps, deltaTime);

            if (BoundUnitController != null)
            {
                switch (currentState)
                {
                    default:
                    case PlaybackState.Idle:
                        break;

                    case PlaybackState.Playing:

                        // kill early if character moves
                        if (playedAtWorldPosition != BoundUnitController.GetEntityWorldPosition())
                        {
                            Kill();
                        }

                        // Once clips, director and particles are all done, Kill moves the emote to
                        // Stopping.
                        if (IsDone)
                        {
                            Kill();
                        }

                        break;

                    case PlaybackState.Stopping:

                        // wait for all the clips to exit and revert back to idle
                        if (!IsPlaying)
                        {
                            // raise the cosmetic cancel event
                            if (BoundViewerEntityHandle.IsValid)
                            {
                                comps.events.GetEventDB().AddEvent(EventOnCosmeticCancel.Create(BoundViewerEntityHandle, CosmeticDataGuid));
                            }

                            // deactivate the emote assets
                            if (assetsRoot != null)
                            {
                                assetsRoot.gameObject.SetActive(false);
                            }
                            currentState = PlaybackState.Idle;
                        }
                        break;
                }
            }
        }
    }
}
