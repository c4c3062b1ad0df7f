/*
 * A Unity component draws the radial menu. It maps each configured screen, stored as a symbol
 * hash, to a button and a localized label. The left stick highlights the entry it points at, and
 * only enabled entries can be highlighted. Pressing a button or the close input reports back
 * through OnScreenSelected or OnCloseScreen. Either report turns off the allowInputs gate, so each
 * opening yields at most one action until the owning screen re-enables input. Intro and outro
 * clips play through a VideoPlayerHelper, and the Update loop hides the screen once the tweenable
 * canvas object is inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Localization.Components;
using UnityEngine.Video;

// LOGICAL DEPENDENCIES
// none

namespace LansaLix
{
    public sealed class RadialMenuScreenVisual : BaseScreenVisual
    {
        /// <summary>
        /// A RadialMenuEntry stores its target screen as an int symbol hash that is turned back
        /// into a ScreenName on each use. Its selected flag exists only at runtime and is not
        /// serialized.
        /// </summary>
        [Serializable]
        public sealed class RadialMenuEntry
        {
            [SerializeField, CoreSymbolEnum(typeof(ScreenName), typeof(ScreenNameExtensions))]
            public int screenName;
            [SerializeField]
            public GameUIButton button;
            [SerializeField]
            public LocalizedString locString;

            [NonSerialized]
            public bool selected;
            
        }

        public const string ResourceName = "RadialMenuScreenVisual";

        /// <summary>
        /// Called when the visuals should close the screen.
        /// </summary>
        public Action OnCloseScreen = null;
        /// <summary>
        /// Called when the visuals choose to switch to a different screen.
        /// </summary>
        public Action<ScreenName> OnScreenSelected = null;

        [Header("Video")] 
        [SerializeField] private VideoPlayer videoPlayer = null;
        [SerializeField] private CanvasGroup tweenableCanvas = null;
        [SerializeField] private Animation videoAnimation = null;
        [SerializeField] private VideoClip introVideo = null;
        [SerializeField] private VideoClip outroVideo = null;

        [Header("Canvas")]
        [SerializeField]
        private List<RadialMenuEntry> radialMenuEntries = new List<RadialMenuEntry>();
        [SerializeField]
        private LocalizeStringEvent screenLocEvent = null;

        [Header("Editor-only settings")]
        [SerializeField]
        private float radius = 128;

        private readonly VideoPlayerHelper videoPlayerHelper = new VideoPlayerHelper();

        /// <summary>
        /// This gate blocks all input handling while false. It starts closed and is opened by the
        /// owning screen's open event.
        /// </summary>
        private bool allowInputs = false;

        public override string GetResourceName()
        {
            return ResourceName;
        }

        /// <summary>
        /// Visibility is checked each frame against the canvas object's own active flag.
        /// </summary>
        private void Update()
        {
            if (!tweenableCanvas.gameObject.activeSelf)
            {
                SetVisible(false);
            }
        }

        public void Initialize()
        {
            tweenableCanvas.gameObject.SetActive(true);
            videoPlayerHelper.Initialize(videoPlayer, tweenableCanvas, new VideoClip[] { outroVideo });
            // Clearing every flag first means the following call sees no current selection. It
            // then only hides the label and returns early, without clearing navigation.
            foreach (var radialMenuEntry in radialMenuEntries)
            {
                radialMenuEntry.selected = false;
            }
            SetSelectedEntry(null);
        }

        private void InternalSetButtonState(RadialMenuEntry entry, bool enabled)
        {
            entry.button.SetState(enabled ? GameUIButton.StateType.Default : GameUIButton.StateType.Disabled);
            entry.button.Button.interactable = enabled;
        }

        /// <summary>
        /// Entries are looked up by target screen. Logbook follows its unlock, while cosmetics,
        /// level pass store and chat follow the prologue. Party follows being in a party or in the
        /// hub, and any other entry keeps its current state.
        /// </summary>
        public void SetState(bool hasUnlockedLogbook, bool hasCompletedPrologue, bool inParty, bool inHub)
        {
            var logbookEntry = radialMenuEntries.FirstOrDefault(e => e.screenName.SymbolHashToScreenName() == ScreenName.Logbook);
            var cosmeticsEntry = radialMenuEntries.FirstOrDefault(e => e.screenName.SymbolHashToScreenName() == ScreenName.Cosmetics);
            var levelPassStoreEntry = radialMenuEntries.FirstOrDefault(e => e.screenName.SymbolHashToScreenName() == ScreenName.LevelPassStore);
            var partyEntry = radialMenuEntries.FirstOrDefault(e => e.screenName.SymbolHashToScreenName() == ScreenName.PartyDetails);
            var chatEntry = radialMenuEntries.FirstOrDefault(e => e.screenName.SymbolHashToScreenName() == ScreenName.Chat);

            InternalSetButtonState(logbookEntry, hasUnlockedLogbook);
            InternalSetButtonState(cosmeticsEntry, hasCompletedPrologue);
            InternalSetButtonState(levelPassStoreEntry, hasCompletedPrologue);
            InternalSetButtonState(partyEntry, inParty || inHub);
            InternalSetButtonState(chatEntry, hasCompletedPrologue);
        }

        public void SetAllowInputs(bool setAllowInputs)
        {
            allowInputs = setAllowInputs;
        }

        public void PlayVideo()
        {
            // Any earlier highlight is cleared before the screen is shown, so each opening starts
            // with the label hidden.
            SetSelectedEntry(null);
            SetVisible(true);
            videoPlayerHelper.PlayVideo(introVideo, videoAnimation, "EmotePlayScreen_Intro");
        }

        public void StopVideo()
        {
            videoPlayerHelper.PlayVideo(outroVideo, videoAnimation, "EmotePlayScreen_Outro");
        }

        private void SetSelectedEntry(RadialMenuEntry setRadialMenuEntry)
        {
            // The label's visibility is updated before the early return, so it tracks the request
            // even when the selection does not change.
            screenLocEvent.gameObject.SetActive(setRadialMenuEntry != null);
            RadialMenuEntry curSelectedEntry = null;
            foreach (var radialMenuEntry in radialMenuEntries)
            {
                if (radialMenuEntry.selected)
                {
                    curSelectedEntry = radialMenuEntry;
                    break;
                }
            }
            // Re-selecting the entry that is already selected does nothing further, which keeps
            // left-stick updates every frame from resetting navigation.
            if (setRadialMenuEntry == curSelectedEntry)
            {
                return;
            }

            foreach (var radialMenuEntry in radialMenuEntries)
            {
                // At most one entry ends up selected, and navigation focus and the centre label
                // follow it.
                radialMenuEntry.selected = radialMenuEntry == setRadialMenuEntry;
                if (radialMenuEntry.selected)
                {
                    NavigationHelper.SetNavigationSelectable(radialMenuEntry.button.GetSelectable());
                    screenLocEvent.StringReference = radialMenuEntry.locString;
                }
            }

            // With no entry selected, gamepad navigation focus is cleared as well.
            if (setRadialMenuEntry == null)
            {
                NavigationHelper.ClearNavigationSelectable();
            }
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            // Returning false while inputs are closed lets other screens handle the input.
            if (!allowInputs)
            {
                return false;
            }

            if (inputSignal.InputName == GameInputName.RadialMenu || inputSignal.InputName == GameInputName.BGeneric)
            {
                // The gate is closed before the callback runs, so inputs arriving before the close
                // event is handled are ignored.
                SetAllowInputs(false);
                OnCloseScreen?.Invoke();
                return true;
            }
            
            if (inputSignal.InputName == GameInputName.LeftStickGeneric)
            {
                // Hovering a disabled entry clears the highlight. When no entry is hovered the
                // previous highlight stays, and the stick input is consumed either way.
                var hoveredEntry = RadialDisplayHelper.GetSelectedLeftStickInput(radialMenuEntries, inputSignal.ValueVector2);
                if (hoveredEntry != null)
                {
                    if (hoveredEntry.button.State == GameUIButton.StateType.Default)
                    {
                        SetSelectedEntry(hoveredEntry);
                    }
                    else
                    {
                        SetSelectedEntry(null);
                    }
                }
                return true;
            }
            
            // The first entry whose button triggers wins, and inputs close right away so only one
            // screen is chosen.
            foreach (var radialMenuEntry in radialMenuEntries)
            {
                if (radialMenuEntry.button.TryTrigger(inputSignal))
                {
                    SetAllowInputs(false);
                    OnScreenSelected?.Invoke(radialMenuEntry.screenName.SymbolHashToScreenName());
                    return true;
                }
            }
            return false;
        }
    }
}
