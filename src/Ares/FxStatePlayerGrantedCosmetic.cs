/*
 * Plays a reward-granted cosmetic for a player unit. Play starts a delay timer, and each effect
 * update checks whether the effect is spawned, no longer playing and past the delay. When all
 * three hold, it raises a special-reward-granted world-state event and despawns. The reward GUID
 * is set by BindRewardGuidGranted, and the event carries whatever value it holds at that moment.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    using LansaLix.EcsEventSystem;

    [AddComponentMenu("FxState PlayerGrantedCosmetic")]
    public sealed class FxStatePlayerGrantedCosmetic : FxStateController
    {
        [SerializeField]
        [Space]
        private float waitTimeTillStart = 1.0f;

        /// <summary>
        /// Empty until BindRewardGuidGranted is called.
        /// </summary>
        string RewardGuid = string.Empty;

        /// <summary>
        /// Started by Play with waitTimeTillStart. It gates the reward event and the despawn.
        /// </summary>
        private ExpirationTimer waitForInteractable = new ExpirationTimer(false, -1);
        WorldInteractableFxStateController interactableFxController;

        public void BindEntityControllers(WorldUnitController playerUnitController, WorldInteractableController iactController, FxHandle handle)
        {            
            BindEntityControllerInternal(playerUnitController, handle);
            // With a null interactable controller, the stored interactable effect controller is
            // left as it was.
            if (iactController != null)
            {
                interactableFxController = iactController.InteractableFxStateController;
            }
        }

        public override void UnbindEntityController()
        {
            interactableFxController = null;
            UnbindEntityControllerInternal();
        }

        public void BindRewardGuidGranted(string rewardGuid)
        {
            RewardGuid = rewardGuid;
        }

        public override void Play()
        {
            waitForInteractable.StartTimer(waitTimeTillStart);

            base.Play();
        }

        public override void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            UpdateFxStateControllerInternal(comps, deltaTime);

            // The event waits for both the delay and the end of playback. With a 1.0 second delay
            // and a 0.4 second effect it fires at about 1.0 seconds; with a 3 second effect it
            // fires when playback ends.
            if (IsSpawned && !IsPlaying)
            {

                if (waitForInteractable.IsTimerExpired())
                {
                    if (BoundViewerEntityHandle.IsValid)
                    {
                        comps.events.AddEvent(
                            EventWorldStateChange<WorldStateChangeSpecialRewardGranted, EventSpecialRewardGranted>.Create(
                                new WorldStateChangeSpecialRewardGranted(BoundViewerEntityHandle, RewardGuid, true)));
                    }

                    // Despawns even when the viewer handle is invalid and no event was raised.
                    Despawn();
                }
            }

        }
    }

}
