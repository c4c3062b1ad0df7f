/*
 * Player-unit outro effect that adds Gameflow logging and keeps OnDespawnPlayableDirectorStopped
 * subscribed to the active director's stopped event only between Play and Despawn. Play subscribes
 * before calling the base Play, and Despawn unsubscribes before calling the base Despawn.
 */
using UnityEngine;
using UnityEngine.Playables;
using VFXSys = LansaLix.VisualEffectsSystem;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxOutro Unit Player")]
    public class FxOutroUnitPlayer : FxOutro
    {
        public override void Despawn(bool isVisible = true)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] PlayerUnit OutroFX (IsDeathOutro: {IsDeathOutro}) - Completed {DebugName}: {BoundViewerEntityHandle}");
            PlayableDirector activeDirector = GetValidDirector();
            if (activeDirector != null)
            {
                // Removing one subscription per Despawn balances the single one added in Play, so
                // a reused instance does not pile up handlers.
                activeDirector.stopped -= OnDespawnPlayableDirectorStopped;
            }
            base.Despawn(isVisible);
        }

        public override void Play()
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] PlayerUnit OutroFX (IsDeathOutro: {IsDeathOutro}) - Playing {DebugName}: {BoundViewerEntityHandle}");
            PlayableDirector activeDirector = GetValidDirector();
            if (activeDirector != null)
            {
                activeDirector.stopped += OnDespawnPlayableDirectorStopped;
            }
            base.Play();
        }
    }
}
