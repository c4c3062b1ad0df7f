/*
 * Plays the end-of-life effect for an enemy unit. This is either a death sequence that waits for
 * the unit's ragdoll to start and then settle, or an outro sequence that can make the unit flee
 * away from the combat centre. Play picks the branch and activates the Died or Outro fx state on
 * the bound unit. VfxSystemUpdateController then advances the internalSeq state machine on each
 * tick: it waits, rewinds and plays the timeline director, and in FadingToInk waits for every
 * director to stop before clearing the fx states and unbinding. If the bound unit controller
 * disappears partway through, the director is stopped and the sequence resets to NONE.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using LansaLix.ReplaySystem;
using static LansaLix.VisualEffectsSystem;
using VFXSys = LansaLix.VisualEffectsSystem;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxOutro Unit Enemy")]
    public class FxOutroUnitEnemy : FxOutro
    {
        /// <summary>
        /// Steps of the per-tick state machine. NONE means nothing is being driven; Despawn,
        /// deinit, a lost binding and a finished fade all return here.
        /// </summary>
        public enum InternalState
        {
            NONE = 0,
            Spawned,
            WaitingForRagdollToStart,
            WaitingForRagdollToFinish,
            WaitingForOutroFxState,
            FadingToInk,
        }

        [SerializeField] private bool canFlee;
        /// <summary>
        /// Percent bounds for the random X and Z scale applied in Play. They are divided by
        /// splatScalePercentDefault, so 100 means a scale of 1. If Max is set below Min, Play
        /// raises Max to Min.
        /// </summary>
        [SerializeField] [Range(0, 100f)] private float splatScalePercentMin = 100f;
        [SerializeField] [Range(0, 100f)] private float splatScalePercentMax = 100f;
        [AssertNotNull]
        [Space]
        [Tooltip("Puddle visual placed under victim (REQUIRED)")]
        [SerializeField] private Transform splat;

        const float splatScalePercentDefault = 100;

        InternalState internalSeq = InternalState.NONE;
        /// <summary>
        /// First Rigidbody found under the bound unit. Its speed is what tells the update step that
        /// the ragdoll has started moving and later come to rest.
        /// </summary>
        Rigidbody boundRigidBody = null;
        /// <summary>
        /// Upper bounds on the two ragdoll waits (0.1 for the start and 3.0 for the finish, as
        /// passed to StartTimer), so a missing or frozen body cannot hold the sequence forever.
        /// </summary>
        ExpirationTimer waitForRagdollStart = new ExpirationTimer(false);
        ExpirationTimer waitForRagdollEnd = new ExpirationTimer(false);

        /// <summary>
        /// Set only on the outro path when canFlee is on and a flee tween was actually started;
        /// FadingToInk reads it to keep moving the unit.
        /// </summary>
        bool isFleeing;
        FxOutro.TweenOut tweenOut = new FxOutro.TweenOut();
        Vector3 fleeToPosition;

        /// <summary>
        /// Moves the effect and its audio position to the ragdoll body's X and Z, with Y flattened
        /// to 0, so the effect follows where the body lands. Nothing moves when no Rigidbody was
        /// found.
        /// </summary>
        void SnapPositionToRagdoll()
        {
            if (boundRigidBody != null)
            {
                Vector3 newPosition = new Vector3(boundRigidBody.position.x, 0f, boundRigidBody.position.z);
                AudioEventPosition = newPosition;
                SetFxPosition(newPosition);
            }
        }

        /// <summary>
        /// Returns false after tearing everything down when the bound unit controller has gone: it
        /// stops the director, unbinds and resets to NONE, so the update switch no longer drives
        /// this sequence.
        /// </summary>
        bool CheckBindingIntegrity()
        {
            if (BoundUnitController == null)
            {
                PlayableDirector activeDirector = GetValidDirector();
                activeDirector?.Stop();
                UnbindEntityController();
                internalSeq = InternalState.NONE;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts a tween that moves the unit 6 units straight away from a combat origin. It
        /// returns false, with the tween marked as arrived, when the local player has no combat
        /// entity.
        /// </summary>
        bool TriggerFleeingSequence(VisualEffectsSystem.Components comps)
        {
            const float fleeDistance = 6;
            const float fleeSpeed = 2.5f;
            if (BoundUnitController == null) return false;

            var boundUnitStartPos = BoundUnitController.transform.position;
            Vector3 combatOriginPosition = boundUnitStartPos;
            // The origin is the local player's combat zone position if that zone has a viewer,
            // otherwise the local player's own position. If neither has a viewer, the origin stays
            // at the unit's own start, so the direction normalizes to zero and the unit does not
            // move.
            if (comps.unitCombatDbRo.GetHasEntity(comps.networkSystemRo.LocalEntityHandleInWorld))
            {
                var localUnitCombatZoneHandle = comps.unitCombatDbRo.GetCombatZoneEntityHandle(comps.networkSystemRo.LocalEntityHandleInWorld);
                if (comps.viewersDb.TryGetViewer(localUnitCombatZoneHandle, out IDataViewerEntityTransform dve))
                {
                    combatOriginPosition = dve.GetEntityWorldPosition().ToVector3();
                }
                else if (comps.viewersDb.TryGetViewer(comps.networkSystemRo.LocalEntityHandleInWorld, out dve))
                {
                    combatOriginPosition = dve.GetEntityWorldPosition().ToVector3();
                }
                Vector3 fleeDir = (boundUnitStartPos - combatOriginPosition).normalized;
                fleeToPosition = boundUnitStartPos + fleeDistance * fleeDir;
                // Duration grows with the distance from the origin: a unit 12 units away gets (12
                // / 6) * 2.5 = 5. A unit standing at the origin gets 0.
                float tweenDuration = ((combatOriginPosition - boundUnitStartPos).magnitude / fleeDistance) * fleeSpeed;
                tweenOut.Set(BoundViewerEntityHandle, boundUnitStartPos, tweenDuration);
                BoundUnitController.SetUnitRotationToFaceForCutscene(fleeToPosition, true);
                tweenOut.arrived = false;
                return true;
            }
            fleeToPosition = boundUnitStartPos;
            tweenOut.arrived = true;
            return false;
        }

        /// <summary>
        /// Each call moves the tween one step toward fleeToPosition with a sine ease and writes the
        /// result as the unit's fixed-point 2D position. This continues until the tween reports
        /// completion.
        /// </summary>
        void ProcessFleeingSequence(float deltaTime, VisualEffectsSystem.Components comps)
        {
            if (BoundUnitController == null) return;
            
            if (!tweenOut.arrived)
            {
                Vector3 newPos = tweenOut.UpdatePosition(CoreTween.SineEaseInOut, fleeToPosition, deltaTime);
                BoundUnitController.SetUnitWorldPositionForCutscene(newPos.ToFixVec2(), true);
                tweenOut.arrived = tweenOut.IsCompleted();
            }
        }
        
        public override void BindEntityController(WorldUnitController unitCtrl, FxHandle handle)
        {
            base.BindEntityController(unitCtrl, handle);
            // Uses the first active Rigidbody on the unit or its children. With none, the start
            // wait runs out on its timer and the finish wait treats the body as already at rest.
            boundRigidBody = unitCtrl.GetComponentInChildren<Rigidbody>();
        }

        public override void UnbindEntityController()
        {
            boundRigidBody = null;
            base.UnbindEntityController();
        }

        public override bool IsPlaying
        {
            // Playing on either the main director or an override director counts. Play uses this
            // to ignore repeated calls, and FadingToInk waits until both have stopped.
            get { return IsDirectorPlaying() || IsOverrideDirectorPlaying(); }
        }

        public override void Spawn(bool isVisible)
        {
            // A second Spawn while already spawned does not reset the state machine.
            if (!IsSpawned)
            {
                internalSeq = InternalState.Spawned;
                SpawnInternal(isVisible);
            }
        }

        public override void Despawn(bool isVisible = true)
        {
            internalSeq = InternalState.NONE;
            DespawnInternal(isVisible);
        }

        public override void Play()
        {
            if (!IsPlaying)
            {
                PlayableDirector activeDirector = GetValidDirector();
                if (activeDirector != null)
                {
                    // The stopped handler is removed again in Stop and when FadingToInk finishes.
                    activeDirector.stopped += OnDespawnPlayableDirectorStopped;
                }
                // Gives each puddle a random yaw between 0 and 360 degrees.
                splat.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0);
                if (splatScalePercentMax < splatScalePercentMin)
                {
                    Log.Warning(LogGroups.GameData, "Unit Death Fx " + name + " has an invalid Splat Scale Percent Max < Min setting!");
                    splatScalePercentMax = splatScalePercentMin;
                }
                // For example, Min 80 and Max 120 give a random factor from 0.8 to 1.2 on X and Z,
                // while Y stays at 1.
                var scale = UnityEngine.Random.Range(splatScalePercentMin, splatScalePercentMax) / splatScalePercentDefault;
                transform.localScale = new Vector3(scale, 1f, scale);
                isFleeing = false;
                if (IsDeathOutro)
                {
                    internalSeq = InternalState.WaitingForRagdollToStart;
                    // Opens the short window for the ragdoll to begin moving; the death fx state
                    // is activated only if the state controller still exists.
                    waitForRagdollStart.StartTimer(0.1f);
                    // Play Death
                    if(!BoundViewerFxStateController.IsNullOrDestroyed())
                        BoundViewerFxStateController.ActivateFxState(FxState.Died, PredictionId.Invalid, FxStateOption.PersistentActivation | FxStateOption.ExclusiveActivation);
                }
                else
                {
                    // The outro path skips the ragdoll waits and instead waits in the update step
                    // for the Outro fx state to stop playing.
                    internalSeq = InternalState.WaitingForOutroFxState;
                    // Play Outro
                    if (!BoundViewerFxStateController.IsNullOrDestroyed())
                        BoundViewerFxStateController.ActivateFxState(FxState.Outro, PredictionId.Invalid, FxStateOption.PersistentActivation | FxStateOption.ExclusiveActivation);
                }
            }
        }

        /// <summary>
        /// Removes the handler that Play subscribed before running StopInternal.
        /// </summary>
        public override void Stop()
        {
            PlayableDirector activeDirector = GetValidDirector();
            if (activeDirector != null)
            {
                activeDirector.stopped -= OnDespawnPlayableDirectorStopped;
            }
            StopInternal();
        }

        public override void VfxSystemInitController(State.IFxRequest fxRequest=null, Components comps = null)
        {
            if (!IsVfxInitialized)
            {
                OnVfxSystemInitInternal(fxRequest, comps);
            }
        }

        /// <summary>
        /// Resets the state and drops the Rigidbody reference before the base deinit, but only if
        /// this instance was initialized.
        /// </summary>
        public override void VfxSystemDeinitController()
        {
            if (IsVfxInitialized)
            {
                internalSeq = InternalState.NONE;
                boundRigidBody = null;
                OnVfxSystemDeinitInternal();
            }
        }

        public override void VfxSystemUpdateController(Components comps, float deltaTime)
        {
            switch (internalSeq)
            {
                case InternalState.WaitingForRagdollToStart:
                {
                    if (!CheckBindingIntegrity()) break;
                    // Any nonzero speed counts as the ragdoll having started.
                    bool isRagdollVelocityActive = boundRigidBody != null && boundRigidBody.velocity.magnitude > 0;
                    // The flag is passed by reference to the replay helper, which can change the
                    // value that the branch below sees.
                    ReplayHelper.Replay.RecPlayRagdollReady(ref isRagdollVelocityActive);
                    if (isRagdollVelocityActive)
                    {
                        // Seeing motion stops the start timer early; the sequence moves on only
                        // once IsTimerExpired reports true.
                        waitForRagdollStart.StopTimer();
                    }
                    // wait until ragdoll is active
                    if (!waitForRagdollStart.IsTimerExpired())
                    {
                        break;
                    }
                    waitForRagdollEnd.StartTimer(3.0f);
                    internalSeq = InternalState.WaitingForRagdollToFinish;
                    break;
                }
                case InternalState.WaitingForRagdollToFinish:
                {
                    if (!CheckBindingIntegrity()) break;
                    // The body counts as settled when there is no body, its speed falls below 0.3,
                    // or the 3.0 timer has run out, whichever comes first.
                    float ragdollStopThreshold = 0.3f;
                    bool isRagdollRestingOnGround = (
                        boundRigidBody == null ||
                        // note: really could just cut this last check out
                        boundRigidBody.velocity.magnitude < ragdollStopThreshold || 
                        waitForRagdollEnd.IsTimerExpired()
                    );
                    ReplayHelper.Replay.RecPlayRagdollReady(ref isRagdollRestingOnGround);
                    if (isRagdollRestingOnGround)
                    {
                        internalSeq = InternalState.FadingToInk;
                        PlayableDirector activeDirector = GetValidDirector();
                        if (activeDirector != null)
                        {
                            // Rewinds to 0 so the fade timeline always plays from its start.
                            activeDirector.time = 0;
                            activeDirector.Play();
                        }
                    }
                    // Snaps on every tick of this step, including the tick that switches to
                    // FadingToInk.
                    SnapPositionToRagdoll();
                    break;
                }
                case InternalState.WaitingForOutroFxState:
                {
                    // Moves on once the Outro state stops playing or the controller is gone.
                    // Fleeing exists only on this path, never after a death.
                    if (BoundViewerFxStateController.IsNullOrDestroyed() || !BoundViewerFxStateController.IsFxStatePlaying(FxState.Outro))
                    {
                        internalSeq = InternalState.FadingToInk;
                        PlayableDirector activeDirector = GetValidDirector();
                        if (activeDirector != null)
                        {
                            activeDirector.time = 0;
                            activeDirector.Play();
                        }
                        if (canFlee)
                        {
                            isFleeing = TriggerFleeingSequence(comps);
                        }
                    }
                    break;
                }
                case InternalState.FadingToInk:
                {
                    if (isFleeing)
                    {
                        ProcessFleeingSequence(deltaTime, comps);
                    }
                    // CheckBindingIntegrity runs first, so a lost unit is torn down there and
                    // never reaches the cleanup below.
                    if (CheckBindingIntegrity() && !IsPlaying)
                    {
                        internalSeq = InternalState.NONE;
                        PlayableDirector activeDirector = GetValidDirector();
                        if (activeDirector != null)
                        {
                            activeDirector.stopped -= OnDespawnPlayableDirectorStopped;
                        }
                        if (!BoundViewerFxStateController.IsNullOrDestroyed())
                        {
                            // Both states are cleared because either branch of Play may have
                            // activated one of them.
                            BoundViewerFxStateController.DeactivateFxState(FxState.Died);
                            BoundViewerFxStateController.DeactivateFxState(FxState.Outro);
                        }
                        UnbindEntityController();
                    }
                }
                break;
            }
            return;
        }
    }
}
