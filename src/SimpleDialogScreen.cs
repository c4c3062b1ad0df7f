/*
 * Runs a dialog screen from its open params. Presses of either button on the visual are queued
 * through AddCallback and answer the dialog with that button's callback, and a positive
 * timerSeconds starts a countdown that answers with the timer-expired callback at zero. Each
 * answer runs its callback, then fades the screen out, destroys it and removes the gamepad UI
 * layer that registering the visual added. Three sealed subclasses differ only in screen name and
 * event system id.
 */
using System;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityTime = LansaLix.ReplaySystem.UnityTime;

namespace LansaLix
{
    /// <summary>
    /// A dialog opened with SimpleDialogScreenVisual.OpenParams. Each answer (a button, escape, the
    /// timer running out) runs its callback and closes the dialog; a close request takes it down
    /// without an answer.
    /// </summary>
    public abstract class SimpleDialogScreen : BaseScreen<SimpleDialogScreenVisual, SimpleDialogScreen.Components>
    {
        public new sealed class Components : BaseScreen<SimpleDialogScreenVisual, Components>.Components
        {
            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
            }
        }

        private SimpleDialogScreenVisual.OpenParams openParams;
        private float timerStartTime;

        public override string GetVisualResourceName() => SimpleDialogScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            // Missing or wrongly typed params fall back to defaults, so openParams is never null
            // afterwards.
            openParams = screenParams as SimpleDialogScreenVisual.OpenParams ?? new SimpleDialogScreenVisual.OpenParams();
            // The countdown is measured from initialization, not from when the visual registers.
            timerStartTime = UnityTime.Time.time;
            screenStateHelper.CheckCloseScreen();
        }

        protected override void OnRegisterVisual(SimpleDialogScreenVisual visual, Components comps)
        {
            // Presses are deferred through AddCallback, which hands Answer the screen's
            // Components.
            visual.OnButton1Pressed = () => AddCallback(c => Answer(c, openParams.button1Callback));
            visual.OnButton2Pressed = () => AddCallback(c => Answer(c, openParams.button2Callback));
            visual.Set(openParams);
            comps.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));
        }

        /// <summary>
        /// A timer runs when the dialog has one, shown or not.
        /// </summary>
        protected override void UpdateInternalWithVisual(SimpleDialogScreenVisual visual, Components comps)
        {
            // When the standard update returns false, the countdown is not checked this frame.
            if (!StandardUpdateWithVisual(visual, comps) || openParams.timerSeconds <= 0)
            {
                return;
            }
            // Example: timerSeconds 10 with 3.2 seconds elapsed leaves 6.8, shown as 7; past the
            // end it is clamped to 0.
            float secondsLeft = Mathf.Max(openParams.timerSeconds - (UnityTime.Time.time - timerStartTime), 0f);
            visual.SetSecondsLeft(Mathf.CeilToInt(secondsLeft));
            if (secondsLeft <= 0f)
            {
                // This fires on every later frame too, and Answer's closing check turns those
                // calls away.
                Answer(comps, openParams.timerExpiredCallback);
            }
        }

        /// <summary>
        /// A dialog answers once.
        /// </summary>
        private void Answer(Components comps, Action callback)
        {
            // While the screen is closing, further button or timer answers are dropped.
            if (screenStateHelper.IsClosing)
            {
                return;
            }
            // The callback runs before the close transition starts.
            callback?.Invoke();
            DoFadeTransitionToCloseScreen(comps, c =>
            {
                c.events.AddEvent(EventScreenDestroy.Create(GetScreenName()));
                c.events.AddEvent(EventGamepadUILayerRemoved.Create());
            });
        }
    }

    [ScreenName(ScreenName.GeneralDialog)]
    public sealed class GeneralDialogScreen : SimpleDialogScreen
    {
        protected override SystemId EventSystemId => SystemId.GeneralDialogScreen;

        public override ScreenName GetScreenName() => ScreenName.GeneralDialog;
    }

    [ScreenName(ScreenName.PartyMatchmakingDialog)]
    public sealed class PartyMatchmakingDialogScreen : SimpleDialogScreen
    {
        protected override SystemId EventSystemId => SystemId.PartyMatchmakingDialogScreen;

        public override ScreenName GetScreenName() => ScreenName.PartyMatchmakingDialog;
    }

    [ScreenName(ScreenName.ErrorDialog)]
    public sealed class ErrorDialogScreen : SimpleDialogScreen
    {
        protected override SystemId EventSystemId => SystemId.ErrorDialogScreen;

        public override ScreenName GetScreenName() => ScreenName.ErrorDialog;
    }
}
