/*
 * Visual for the run-start panel. It shows a title, a rank badge through RunRankUI and up to
 * effectDisplays.Count effect rows, for either a ranked tier or a daily challenge, and then fades
 * in. Initialize must come first: it stores the player handle and localization reader, sets every
 * row to cleared and hidden, and hides the panel; both setters return at once without the reader.
 * Each setter shrinks the background by one row height for every unused row, shows the panel and
 * starts AnimateIn, which reports its end through OnIntroAnimationCompleted. With no rows to show,
 * the panel stays hidden and no animation starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using static LansaLix.Ares.WorldState;
using LansaLix.EcsEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class RunStartScreenVisual : BaseScreenVisual
    {
        public const string SceneName = "RunStart";
        public const string ResourceName = "RunStartScreenVisual";

        [SerializeField] private RunTypeVisualData runTypeVisualData;
        [SerializeField] private GameUIButton closeButton;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private List<RunStartScreenEffectDisplayUI> effectDisplays = new List<RunStartScreenEffectDisplayUI>();

        [SerializeField, Range(0, 2f)] private float introDelayTime;
        [SerializeField, Range(0, 2f)] private float fadeInTime;

        /// <summary>
        /// Height taken off the 1080-unit background for each row slot left unused.
        /// </summary>
        [SerializeField, Range(0, 100f)] private float displayHeight = 87f;
        [SerializeField] private LocalizeStringEvent titleLocEvent;
        [SerializeField] private RunRankUI runRankUI;
        [SerializeField] private RectTransform backgroundRt;
        private LocalizationSystem.State.IReadonly localizationRo;

        /// <summary>
        /// Stays invalid until Initialize, and every row is filled with this handle.
        /// </summary>
        private EntityHandle playerEntityHandle = EntityHandle.InvalidEntity;
        /// <summary>
        /// Kept so KillAnimation can stop a fade that is still running when the object is
        /// destroyed.
        /// </summary>
        private Coroutine introAnimationCoroutine;
        
        public override string GetResourceName()
        {
            return ResourceName;
        }
        
        public override Selectable FirstGamepadSelectable => closeButton.GetSelectable();

        public void Initialize(EntityHandle setPlayerEntityHandle,
            ClientAssetDB setClientAssetDb,
            EventDB setEventDb,
            LocalizationSystem.State.IReadonly setLocalizationRo)
        {
            this.playerEntityHandle = setPlayerEntityHandle;
            this.localizationRo = setLocalizationRo;

            foreach (var effectDisplay in effectDisplays)
            {
                effectDisplay.Initialize(setPlayerEntityHandle, setClientAssetDb, setEventDb);
                effectDisplay.Clear();
                effectDisplay.gameObject.SetActive(false);
            }
            
            SetVisible(false);
        }

        protected override void OnDestroyInternal()
        {
            KillAnimation();
        }

        public void SetRankedRun(DifficultyTierData difficultyTierData, LansaLix.Ares.WorldState.IReadonly worldStateRo, LansaLix.SharedDataLoader.AssetLibrary assetLibrary)
        {
            if (localizationRo == null)
            {
                return;
            }

            // The title is hidden unless a visual entry for RunType.Ranked exists.
            titleLocEvent.gameObject.SetActive(false);
            if (runTypeVisualData.TryGetEntryForRunType(RunType.Ranked, out var runTypeEntry))
            {
                titleLocEvent.gameObject.SetActive(true);
                titleLocEvent.StringReference = runTypeEntry.TitleLocString;
            }
            
            runRankUI.Set(difficultyTierData);
            
            foreach (var display in effectDisplays)
            {
                display.Clear();
                display.gameObject.SetActive(false);
            }
            var localizationContext = new GenericLocalizationContext(playerEntityHandle, DamagePreviewType.StageMutator,
                worldStateRo, assetLibrary);

            // Rows beyond the list are never filled. For example, 7 helpers and 5 rows give
            // helperCount 5.
            var helperCount = Mathf.Min(difficultyTierData.HelperDatas.Count, effectDisplays.Count);
            for (var i = 0; i < helperCount; i++)
            {
                var display = effectDisplays[i];
                var helperData = difficultyTierData.HelperDatas[i];
                display.gameObject.SetActive(true);
                display.Set(playerEntityHandle, helperData, localizationRo, localizationContext, worldStateRo, assetLibrary);
            }

            // With no helpers, the method returns before SetVisible, so the panel stays hidden and
            // OnIntroAnimationCompleted never fires.
            if (helperCount <= 0) { return; }
            
            // For example, 5 rows with 3 used and a displayHeight of 87 give 1080 - 2 * 87 = 906.
            var backgroundHeight = 1080f - (((effectDisplays.Count - helperCount) * displayHeight));
            backgroundRt.sizeDelta = new Vector2(backgroundRt.sizeDelta.x, backgroundHeight);
            
            SetVisible(true);
            introAnimationCoroutine = StartCoroutine(AnimateIn());
        }

        public void SetDailyChallenge(ActiveDailyChallengeWrapper dailyChallengeWrapper, LansaLix.Ares.WorldState.IReadonly worldStateRo, LansaLix.SharedDataLoader.AssetLibrary assetLibrary)
        {
            if (localizationRo == null)
            {
                return;
            }
            
            // A daily challenge never shows the title.
            titleLocEvent.gameObject.SetActive(false);
            
            runRankUI.SetDailyChallenge();
            
            foreach (var effectDisplay in effectDisplays)
            {
                effectDisplay.Clear();
                effectDisplay.gameObject.SetActive(false);
            }
            
            var localizationContext = new GenericLocalizationContext(playerEntityHandle, DamagePreviewType.StageMutator,
                worldStateRo, assetLibrary);

            // Each stage mutator supplies its HelperData, so daily-challenge rows render the same
            // way as ranked helper rows.
            var count = Mathf.Min(dailyChallengeWrapper.StageMutators.Count, effectDisplays.Count);
            for (var i = 0; i < count; i++)
            {
                var display = effectDisplays[i];
                var helperData = dailyChallengeWrapper.StageMutators[i].HelperData;
                display.gameObject.SetActive(true);
                display.Set(playerEntityHandle, helperData, localizationRo, localizationContext, worldStateRo, assetLibrary);
            }

            // As with a ranked run, a challenge with no mutators keeps the panel hidden.
            if (count <= 0) { return; }
            
            // Same sizing as the ranked case: one displayHeight is removed for each empty row
            // slot.
            var backgroundHeight = 1080f - (((effectDisplays.Count - count) * displayHeight));
            backgroundRt.sizeDelta = new Vector2(backgroundRt.sizeDelta.x, backgroundHeight);
            
            SetVisible(true);
            introAnimationCoroutine = StartCoroutine(AnimateIn());
        }

        /// <summary>
        /// Starts fully transparent, waits introDelayTime, then feeds the wait's progress value
        /// into the canvas alpha over fadeInTime.
        /// </summary>
        private IEnumerator AnimateIn()
        {
            canvasGroup.alpha = 0f;

            yield return CoroutineHelper.WaitForSeconds(introDelayTime);
            yield return CoroutineHelper.WaitForSeconds(fadeInTime, t =>
            {
                canvasGroup.alpha = t;
            });

            // The controller adds the gamepad UI layer only once this fires.
            OnIntroAnimationCompleted?.Invoke();
        }

        /// <summary>
        /// The null check and reset make repeated calls harmless.
        /// </summary>
        private void KillAnimation()
        {
            if (introAnimationCoroutine != null)
            {
                StopCoroutine(introAnimationCoroutine);
                introAnimationCoroutine = null;
            }
        }
        
        public Action OnIntroAnimationCompleted;
        public Action OnCloseSelected;
        
        /// <summary>
        /// Only the close button closes this screen; no other input is consumed here.
        /// </summary>
        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            if (closeButton.TryTrigger(inputSignal))
            {
                OnCloseSelected?.Invoke();
                return true;
            }

            return false;
        }
    }
}
