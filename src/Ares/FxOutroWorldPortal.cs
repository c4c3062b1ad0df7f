/*
 * Sequences the closing of a world portal. It follows the bound portal's Activated fx state and
 * then its Opened fx state. When Opened ends, it turns party members and the local player toward
 * the portal centre, tweens them into it one after another, and triggers each player's outro fx
 * state after a delay. It also binds the portal icon's fx state, transform tween and animator to
 * matching timeline tracks, and clears the same tracks on unbind. IsPlaying stays true until the
 * state machine reaches Idle, which happens once no tracked player is still moving.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Playables;
using static LansaLix.VisualEffectsSystem;
using VFXSys = LansaLix.VisualEffectsSystem;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxOutro WorldPortal")]
    public class FxOutroWorldPortal : FxOutro
    {
        public enum InternalState
        {
            Activated = 0,
 	        Opened,
	        Exit,
	        Idle,
        }

        /// <summary>
        /// Starts at Activated, the enum's zero value, and is put back to Activated by both Spawn
        /// and Despawn.
        /// </summary>
        InternalState iState;
        InteractableControllerExtensionPortal BoundIactControllerExtPortal { get; set; }

        /// <summary>
        /// Holds one tween for each player moved into the portal, in the order they were added; the
        /// list is cleared on Despawn.
        /// </summary>
        List<TweenOut> playerOutroTweens = new List<TweenOut>(4);

        /// <summary>
        /// Target point for every player tween. Until SetFxPositionPortalOpened stores a value, it
        /// is the zero vector.
        /// </summary>
        Vector3 portalCenterPosition;

        /// <summary>
        /// Kept so that unbinding calls OnUnbindFromTimeline only on an updater that was actually
        /// bound.
        /// </summary>
        AnimatorUpdater animatorUpdaterBoundToTimeline;

        public void SetFxPositionPortalOpened(Vector3 portalOpenedPlacementPosition)
        {
            // The position is stored only while a portal extension is bound, so calls made before
            // BindEntityController or after Despawn are ignored.
            if(BoundIactControllerExtPortal != null)
            {
                portalCenterPosition = portalOpenedPlacementPosition;
            }
        }

        public override void BindEntityController(WorldInteractableController iactController, FxHandle handle)
        {
            // Interactables without a portal extension are still bound, but they get no icon
            // tracks and no targeting-origin override.
            if (iactController.InteractableControllerExtension is InteractableControllerExtensionPortal iactExtensionPortal)
            {
                BoundIactControllerExtPortal = iactExtensionPortal;
            }
            base.BindEntityController(iactController, handle);
        }

        /// <summary>
        /// Nothing is bound without a director. The icon tracks are bound only inside the
        /// fx-state-controller check, and only when the portal icon exists.
        /// </summary>
        protected override void BindEntityControllerToTimeline()
        {
            PlayableDirector activeDirector = GetValidDirector();
            if (activeDirector == null)
            {
                return;
            }

            // Fx State
            if (BoundViewerFxStateController != null)
            {
                if (BoundViewerFxStateController is WorldEntityFxStateController entityFxStateController)
                {
                    VFXSys.TryBindAvailableTrack<WorldEntityFxStateTrack>(activeDirector, entityFxStateController);
                }

                // Transform Tween Ex
                if (BoundIactControllerExtPortal != null && BoundIactControllerExtPortal.VisualsPortalIcon != null)
                {
                    VFXSys.TryBindAvailableTrack<TransformTweenExTrack>(activeDirector, BoundIactControllerExtPortal.VisualsPortalIcon);

                    // Animation
                    AnimatorUpdater animUpdater = BoundIactControllerExtPortal.VisualsPortalIcon.gameObject.GetComponentInChildren<AnimatorUpdater>(true);
                    if (animUpdater != null)
                    {
                        // The updater is recorded and notified only when the animation track bind
                        // succeeds.
                        if (VFXSys.TryBindAvailableTrack<AnimationTrack>(activeDirector, animUpdater.Animator))
                        {
                            animatorUpdaterBoundToTimeline = animUpdater;
                            animatorUpdaterBoundToTimeline.OnBindToTimeline();
                        }
                    }
                }
            }
        }

        protected override void UnbindEntityControllerFromTimeline()
        {
            PlayableDirector activeDirector = GetValidDirector();
            if (activeDirector == null)
            {
                return;
            }

            if (animatorUpdaterBoundToTimeline != null)
            {
                // The updater is notified before the track bindings below are cleared.
                animatorUpdaterBoundToTimeline.OnUnbindFromTimeline();
                animatorUpdaterBoundToTimeline = null;
            }

            VFXSys.TryClearTrackBindings<WorldEntityFxStateTrack>(activeDirector);
            VFXSys.TryClearTrackBindings<TransformTweenExTrack>(activeDirector);
            VFXSys.TryClearTrackBindings<UnityEngine.Timeline.AnimationTrack>(activeDirector);
        }


        public override void BindTargetingParams(Vector3 originPosition, Vector3 targetPosition)
        {
            if (BoundIactControllerExtPortal != null && BoundIactControllerExtPortal.VisualsPortalIcon != null)
            {
                // When the portal icon exists, its position replaces whatever origin the caller
                // passed.
                originPosition = BoundIactControllerExtPortal.VisualsPortalIcon.position;
            }
            BindTargetingParamsInternal(originPosition, targetPosition);
        }

        public override bool IsPlaying
        {
            get { return iState != InternalState.Idle; }
        }

        public override void Spawn(bool isVisible = true)
        {
            base.Spawn(isVisible);
            // Set after the base spawn so each spawn begins by waiting on the Activated state.
            iState = InternalState.Activated;
        }

        public override void Despawn(bool isVisible = true)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Portal OutroFx - Finished Playback: {DebugName} removing from {BoundViewerFxStateController?.DebugName ?? "(null)"} {BoundViewerEntityHandle}");

            // Drops the portal reference and the player tweens so a reused instance starts clean;
            // SetFxPositionPortalOpened ignores calls until the next bind.
            iState = InternalState.Activated;
            BoundIactControllerExtPortal = null;
            playerOutroTweens.Clear();
            base.Despawn(isVisible);
        }

        public override void Play()
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Portal OutroFx - Begin Playback: {DebugName} attached to {BoundViewerFxStateController?.DebugName ?? "(null)"} {BoundViewerEntityHandle}");
            base.Play();
        }

        public override void VfxSystemUpdateController(Components comps, float deltaTime)
        {
            // This means something bad happened as Entities should never be destroyed without the Fx becoming detached
            if (BoundViewerFxStateController.IsNullOrDestroyed())
            {
                Log.Info(LogGroups.Gameflow, $"[VfxSystem] Portal OutroFx - TERMINATING, no bound portal Interactable for Fx");
                Despawn();
                return;
            }
            switch (iState)
            {
                case InternalState.Activated:
                {
                    // Waits for the Activated fx state to end before it starts watching Opened.
                    if (!BoundViewerFxStateController.IsFxStateActive(FxState.Activated))
                    {
                        iState = InternalState.Opened;
                    }
                    break;
                }
                case InternalState.Opened:
                {
                    if(!BoundViewerFxStateController.IsFxStateActive(FxState.Opened))
                    {
                        // Switching to Exit in the same step makes TriggerPlayerOutros run only
                        // once per cycle.
                        iState = InternalState.Exit;
                        TriggerPlayerOutros(comps);
                        Log.Info(LogGroups.Gameflow, "[VfxSystem] Portal OutroFx - Begin Sequencing Player Outros: " + BoundViewerFxStateController.DebugName);
                    }
                    break;
                }
                case InternalState.Exit:
                {
                    // Reaches Idle on the first tick in which no tween was advanced, which also
                    // makes IsPlaying false.
                    if (!ProcessingPlayerOutros(comps, deltaTime))
                    {
                        iState = InternalState.Idle;
                        Log.Info(LogGroups.Gameflow, "[VfxSystem] Portal OutroFx - Finished Sequencing Player Outros: " + BoundViewerFxStateController.DebugName);
                    }
                    break;
                }
                case InternalState.Idle:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Each player's tween duration is (distance to centre / 6) * 1.5, so a player 12 units
        /// away gets 3. The outro fx delay is 0.8 times the running close time, and each remote
        /// player pushes the offset for the next one forward by 0.3 of its own duration. For
        /// example, a remote player 12 away gets close time 3 and delay 2.4, and the offset becomes
        /// 0.9; a local player 6 away after it gets close time 0.9 + 1.5 = 2.4 and delay 1.92.
        /// </summary>
        void TriggerPlayerOutros(VisualEffectsSystem.Components comps)
        {
            const float moveToCenterDistance = 6;
            const float playerMoveTweenDuration = 1.5f;

            float playerOutroFxTriggerTimeRelative = 0;
            float portalCloseTime = 0;

            // Other players in World
            if (!comps.partySystemRo.IsInSoloParty() &&
                comps.viewersDb.TryGetViewers<IDataViewerUnitRemotePlayer>(out var worldPlayers))
            {
                foreach (var remotePlayer in worldPlayers)
                {
                    // Only remote viewers that belong to the local party and are
                    // WorldUnitControllers are moved.
                    if (Networking.PartyMemberHelper.Find(comps.partySystemRo.Members, remotePlayer.EntityHandle, comps.unitCombatDbRo) != null &&
                        remotePlayer is WorldUnitController remotePlayerCtrl)
                    {
                        remotePlayerCtrl.SetUnitRotationToFaceForCutscene(portalCenterPosition, true);

                        var playerStartPos = remotePlayerCtrl.transform.position;

                        // compute the tween speed
                        var tweenToCenterDuration = ((portalCenterPosition - playerStartPos).magnitude / moveToCenterDistance) * playerMoveTweenDuration;

                        portalCloseTime = playerOutroFxTriggerTimeRelative + tweenToCenterDuration;
                        playerOutroTweens.Add(new TweenOut(remotePlayerCtrl.EntityHandle, playerStartPos, tweenToCenterDuration));
                        UpdateHandler_TriggerPlayerOutroFxState(remotePlayerCtrl, LansaLix.PredictionId.Invalid, 0.8f * portalCloseTime, comps, false);

                        // accumulate time
                        playerOutroFxTriggerTimeRelative += 0.3f * tweenToCenterDuration;
                    }
                }
            }

            // Local/Active player
            var activePlayerUnit = comps.entitiesSystem.GetWorldUnitController(comps.networkSystemRo.LocalEntityHandleInWorld);
            // The local player is always added last, after every remote party member.
            if (activePlayerUnit != null)
            {
                activePlayerUnit.SetUnitRotationToFaceForCutscene(portalCenterPosition, true);

                var playerStartPos = activePlayerUnit.transform.position;

                // compute the tween speed
                var tweenToCenterDuration = ((portalCenterPosition - playerStartPos).magnitude / moveToCenterDistance) * playerMoveTweenDuration;

                portalCloseTime = playerOutroFxTriggerTimeRelative + tweenToCenterDuration;
                playerOutroTweens.Add(new TweenOut(activePlayerUnit.EntityHandle, playerStartPos, tweenToCenterDuration));
                UpdateHandler_TriggerPlayerOutroFxState(activePlayerUnit, LansaLix.PredictionId.Invalid, 0.8f * portalCloseTime, comps, false);
            }
        }

        /// <summary>
        /// Walks the tweens in list order and advances each unfinished one whose unit controller
        /// still exists. It stops at the first tween under 30% complete, so a later player only
        /// moves once the one before it is at least 30% through, which matches the 0.3 stagger in
        /// TriggerPlayerOutros. Returns true if any tween was advanced this tick.
        /// </summary>
        bool ProcessingPlayerOutros(VisualEffectsSystem.Components comps, float deltaTime)
        {
            var anyStillPlaying = false;
            for (int i = 0; i < playerOutroTweens.Count; i++)
            {
                var tw = playerOutroTweens[i];
                if (tw.arrived)
                {
                    continue;
                }

                var world = comps.entitiesSystem.GetWorldUnitController(tw.handle);
                // A player whose controller is gone is skipped without counting as still playing.
                if (world == null)
                {
                    continue;
                }

                anyStillPlaying = true;
                var newPos = tw.UpdatePosition(CoreTween.CubicEaseInOut, portalCenterPosition, deltaTime);
                world.SetUnitWorldPositionForCutscene(newPos.ToFixVec2(), true);

                if (!tw.IsCompleted())
                {
                    if (tw.tweener.GetPercentCompleted() < 0.3f)
                    {
                        break;
                    }
                    continue;
                }
                tw.arrived = true;
            }
            return anyStillPlaying;
        }
    }
}
