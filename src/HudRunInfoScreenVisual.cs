/*
 * Drives a heads-up panel of run details: stage mutator slots, daily challenge mutator slots,
 * combiner status effect slots, a villain button and a ranked rank display. Initialize wires every
 * slot's hover callbacks and leaves the panel visible but empty. The Set methods then fill fixed
 * pools of slots in call order, and each one rebuilds a single horizontal gamepad navigation chain
 * from whatever is active. Hover input arrives through each slot's own callbacks or through
 * ApplyScreenInput. It is forwarded to the public Action events with a tooltip anchor, and that
 * anchor depends on whether any mutator slot has been filled.
 */
namespace LansaLix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ares;
    using Ares.SharedSOs;
    using Ares.WorldHandle;
    using EcsEventSystem;
    using UnityEngine.Localization.Components;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class HudRunInfoScreenVisual : BaseScreenVisual
    {
        public const string ResourceName = "HudRunInfoScreenVisual";

        /// <summary>
        /// Fixed pool of stage mutator slots, filled left to right by SetStageMutatorData; its
        /// count caps how many stage mutators can be shown.
        /// </summary>
        [SerializeField]
        private List<StatusEffectUI> stageMutatorButtons = new();
        /// <summary>
        /// Fixed pool of daily challenge mutator slots, filled the same way by
        /// SetDailyChallengeMutatorData.
        /// </summary>
        [SerializeField]
        private List<StatusEffectUI> dailyChallengeMutatorButtons = new();

        /// <summary>
        /// Maps a difficulty tier Guid to the ring sprite, rank sprite and label colour used by
        /// SetDifficultyTierData.
        /// </summary>
        [SerializeField]
        private DifficultyTierVisualData difficultyTierVisualData;
        /// <summary>
        /// Tooltip anchor used once at least one stage or daily mutator is shown;
        /// tooltipPosStandard is used while both counters are zero.
        /// </summary>
        [SerializeField]
        private Transform tooltipPosModifiers;
        [SerializeField]
        private Transform tooltipPosStandard;
        /// <summary>
        /// Localization key resolved on each villain button hover and passed to
        /// OnVillainAndDifficultyTierHovered as the title text.
        /// </summary>
        [SerializeField] [Localize(shouldTranslateKeysInStandaloneMode: false)]
        private string dailyTitleKey = string.Empty;
        [SerializeField] [Localize(shouldTranslateKeysInStandaloneMode: false)]
        private string dailyDescriptionKey = string.Empty;

        [SerializeField, Header("Villain Elements")]
        private GameUIButton villainAndRankedButton;
        [SerializeField]
        private Image villainGamepadSelectionHighlight;

        [SerializeField, Header("Ranked Dive Elements")]
        private GameObject stageMutatorContainer;
        [SerializeField]
        private Image rankedRingImage;
        [SerializeField]
        private GameObject rankDisplayContainer;
        [SerializeField]
        private Image rankedRunLevelIcon;
        [SerializeField]
        private TMPro.TextMeshProUGUI rankedRunLevelLabel;
        [SerializeField]
        private LocalizeStringEvent rankedRunLevelLocEvent;
        [SerializeField]
        private int changeRankInputWindowMs;
        
        [SerializeField, Header("Daily Challenge Elements")]
        private GameObject dailyChallengeContainer;
        [SerializeField, AssertNotNull]
        private TMPro.TextMeshProUGUI dailyChallengeScoreText;
        [SerializeField, AssertNotNull]
        private LocalizeStringEvent dailyChallengeScoreTextLocEvent;

        [SerializeField, Header("Combiner Key Elements")]
        private List<StatusEffectUI> combinerButtons = new();

        /// <summary>
        /// Loads the villain icon started in SetVillainData; Update applies the result to the
        /// villain button image every frame.
        /// </summary>
        private readonly AddressableSpriteHelper villainSpriteHelper = new();

        /// <summary>
        /// Records each stage mutator accepted by SetStageMutatorData in slot order; Clear empties
        /// it.
        /// </summary>
        private readonly List<StageMutatorData> stageMutatorDatas = new();
        private readonly List<StageMutatorData> dailyChallengeMutatorDatas = new();
        /// <summary>
        /// Null unless the latest SetDifficultyTierData call was for a ranked run; it is passed
        /// as-is to OnVillainAndDifficultyTierHovered.
        /// </summary>
        private DifficultyTierData difficultyTierData;
        
        /// <summary>
        /// These events receive the world position of the chosen tooltip anchor. OnElementUnhovered
        /// is copied into the slots' callbacks during Initialize, so it must be assigned before
        /// Initialize runs to reach them.
        /// </summary>
        public Action<StageMutatorData, Vector3> OnMutatorHovered;
        public Action<StatusEffectData, Handle<StatusEffect>, Vector3> OnStatusEffectHovered;
        public Action<VillainData, DifficultyTierData, Vector3, string, string> OnVillainAndDifficultyTierHovered;
        public Action<string, string, Vector3> OnGenericHovered;
        public Action OnElementUnhovered;
        
        /// <summary>
        /// Null until SetVillainData is called; while null, FirstGamepadSelectable returns null.
        /// </summary>
        private VillainData villainData;
        /// <summary>
        /// Next free slot in stageMutatorButtons, which also equals the number of stage mutators
        /// shown; any value above zero switches tooltips to tooltipPosModifiers.
        /// </summary>
        private int stageMutatorIndex;
        private int dailyChallengeMutatorIndex;

        /// <summary>
        /// While true, ApplyScreenInput declines every input.
        /// </summary>
        private bool isLocked;

        public override string GetResourceName()
        {
            return ResourceName;
        }

        public override Selectable FirstGamepadSelectable
        {
            get
            {
                if (villainData == null)
                {
                    return null;
                }
                return villainAndRankedButton.GetSelectable();
            }
        }
        
        public int ChangeRankInputWindowMs => changeRankInputWindowMs;

        /// <summary>
        /// Runs every frame so the villain icon appears once its load completes. The gamepad
        /// highlight shows only while navigation currently selects the villain button.
        /// </summary>
        private void Update()
        {
            villainSpriteHelper.Update(villainAndRankedButton.Button.image, null, 1f, false, 1f, false);

            villainGamepadSelectionHighlight.gameObject.SetActive(NavigationHelper.IsCurrentlySelectedInNavigation(villainAndRankedButton.GetSelectable()));
        }
        
        /// <summary>
        /// Must run before any Set method, because it assigns the hover callbacks that the slots
        /// use. Mutator slots report to InnerOnMutatorHovered and combiner slots to
        /// InnerOnKeyHovered. Unhover goes straight to the current OnElementUnhovered delegate,
        /// captured here by value.
        /// </summary>
        public void Initialize(ClientAssetDB setClientAssetDb, EventDB setEventDb)
        {
            villainSpriteHelper.Initialize(setClientAssetDb, setEventDb);
            
            for (int i = 0; i < stageMutatorButtons.Count; i++)
            {
                StatusEffectUI ui = stageMutatorButtons[i];
                ui.OnSelfHovered = InnerOnMutatorHovered;
                ui.OnSelfUnhovered = OnElementUnhovered;
                ui.Initialize(setClientAssetDb, setEventDb);
                ui.gameObject.SetActive(false);
            }

            for (int i = 0; i < dailyChallengeMutatorButtons.Count; i++)
            {
                StatusEffectUI ui = dailyChallengeMutatorButtons[i];
                ui.OnSelfHovered = InnerOnMutatorHovered;
                ui.OnSelfUnhovered = OnElementUnhovered;
                ui.Initialize(setClientAssetDb, setEventDb);
                ui.gameObject.SetActive(false);
            }

            foreach (StatusEffectUI combinerkeyUI in combinerButtons)
            {
                combinerkeyUI.OnSelfHovered = InnerOnKeyHovered;
                combinerkeyUI.OnSelfUnhovered = OnElementUnhovered;
                combinerkeyUI.Initialize(setClientAssetDb, setEventDb);
                combinerkeyUI.gameObject.SetActive(false);
            }

            // Ends with the panel visible, every element hidden and both counters at zero;
            // SetVisible(true) clears again before showing.
            Clear();
            SetVisible(true);
        }
        
        /// <summary>
        /// Resets both counters so the next Set calls refill from slot 0, and hides every element.
        /// With nothing active, navigation is rebuilt from an empty list.
        /// </summary>
        private void Clear()
        {
            stageMutatorIndex = 0;
            stageMutatorDatas.Clear();
            
            dailyChallengeMutatorIndex = 0;
            dailyChallengeMutatorDatas.Clear();
            
            villainAndRankedButton.gameObject.SetActive(false);
            rankedRingImage.gameObject.SetActive(false);

            dailyChallengeScoreText.gameObject.SetActive(false);
            dailyChallengeContainer.SetActive(false);
            
            stageMutatorContainer.SetActive(false);
            foreach(StatusEffectUI combinerkeyUi in combinerButtons)
            {
                combinerkeyUi.gameObject.SetActive(false);
            }
            foreach (StatusEffectUI stageMutatorUi in stageMutatorButtons)
            {
                stageMutatorUi.gameObject.SetActive(false);
            }
            foreach (StatusEffectUI dailyChallengeUi in dailyChallengeMutatorButtons)
            {
                dailyChallengeUi.gameObject.SetActive(false);
            }
            RedoNavigation();
        }

        /// <summary>
        /// Showing the panel wipes previously set data, so callers must populate it after
        /// SetVisible(true) and not before.
        /// </summary>
        public override void SetVisible(bool isVisible)
        {
            if (isVisible)
            {
                Clear();
            }
            base.SetVisible(isVisible);
        }
        
        /// <summary>
        /// Slots without stage mutator data raise nothing. With one stage mutator shown,
        /// stageMutatorIndex is 1, so the tooltip anchors at tooltipPosModifiers.
        /// </summary>
        private void InnerOnMutatorHovered(StatusEffectUI ui)
        {
            if (ui.StageMutatorData != null)
            {
                Transform tooltipTransform = stageMutatorIndex > 0 || dailyChallengeMutatorIndex > 0 ? tooltipPosModifiers : tooltipPosStandard;
                OnMutatorHovered?.Invoke(ui.StageMutatorData, tooltipTransform.position);
            }
        }
        /// <summary>
        /// Raises OnStatusEffectHovered only when the slot has both status effect data and a valid
        /// instance handle; otherwise the hover is silently ignored.
        /// </summary>
        private void InnerOnKeyHovered(StatusEffectUI ui)
        {
            if (ui.StatusEffectData != null)
            {
                if (ui.InstanceHandle.IsValid)
                {
                    Transform tooltipTransform = stageMutatorIndex > 0 || dailyChallengeMutatorIndex > 0 ? tooltipPosModifiers : tooltipPosStandard;
                    OnStatusEffectHovered?.Invoke(ui.StatusEffectData, ui.InstanceHandle, tooltipTransform.position);
                }
            }
        }
        
        /// <summary>
        /// Appends to the next free slot and shows the container. With three slots, a fourth call
        /// finds index 3, which is not below 3, so it logs an error and the mutator is dropped. The
        /// same data passed twice takes two slots.
        /// </summary>
        public void SetStageMutatorData(EntityHandle entHandle, StageMutatorData stageMutatorData)
        {
            if (stageMutatorIndex < stageMutatorButtons.Count)
            {
                stageMutatorDatas.Add(stageMutatorData);
                
                stageMutatorContainer.SetActive(true);
            
                StatusEffectUI ui = stageMutatorButtons[stageMutatorIndex];
                
                ui.SetStageMutatorData(new ScreenAssetOwnerId(ScreenName.HudRunInfo), entHandle, stageMutatorData);
                ui.gameObject.SetActive(true);

                // Increment only after the slot is filled, so the index keeps counting shown
                // mutators and never passes the slot count.
                stageMutatorIndex++;
                
                RedoNavigation();
            }
            else
            {
                Log.Error(LogGroups.UI, $"Attempting to add more stage mutators than we have UI elements for. n={stageMutatorIndex} on {stageMutatorData}"); 
            }
        }

        /// <summary>
        /// Same slot-filling rule as SetStageMutatorData, applied to the daily challenge pool and
        /// its container.
        /// </summary>
        public void SetDailyChallengeMutatorData(EntityHandle entHandle, StageMutatorData stageMutatorData)
        {
            if (dailyChallengeMutatorIndex < dailyChallengeMutatorButtons.Count)
            {
                dailyChallengeMutatorDatas.Add(stageMutatorData);
                
                dailyChallengeContainer.SetActive(true);
            
                StatusEffectUI ui = dailyChallengeMutatorButtons[dailyChallengeMutatorIndex];
                
                ui.SetStageMutatorData(new ScreenAssetOwnerId(ScreenName.HudRunInfo), entHandle, stageMutatorData);
                ui.gameObject.SetActive(true);

                dailyChallengeMutatorIndex++;
                
                RedoNavigation();
            }
            else
            {
                Log.Error(LogGroups.UI, $"Attempting to add more daily challenge mutators than we have UI elements for. n={dailyChallengeMutatorIndex} on {stageMutatorData}"); 
            }
        }

        /// <summary>
        /// Shows the score text and feeds the value to the localized string's "score" variable.
        /// Clear hides the text again but leaves the variable set.
        /// </summary>
        public void SetDailyChallengeScore(int score)
        {
            dailyChallengeScoreText.gameObject.SetActive(true);
            
            dailyChallengeScoreTextLocEvent.SetIntVariable("score", score);
        }

        /// <summary>
        /// setVillainData must not be null, since its icon address is read. The button is made
        /// transparent and shown, then the icon load starts and Update later applies it.
        /// </summary>
        public void SetVillainData(VillainData setVillainData, EntityHandle entHandle)
        {
            villainData = setVillainData;

            villainAndRankedButton.Button.image.color = Color.clear;

            villainAndRankedButton.gameObject.SetActive(true);
            villainSpriteHelper.StartSpriteLoad(entHandle, villainData.AssetAddressIcon);
            
            RedoNavigation();
        }

        /// <summary>
        /// Both sprites, the label colour and the "count" variable change only when the tier has a
        /// visual entry; otherwise they keep the previous call's values. The visibility and the
        /// stored tier still update in either case.
        /// </summary>
        public void SetDifficultyTierData(DifficultyTierData setDifficultyTierData,
            int currentDifficultyLevel, int maxDifficultyLevel, bool isRankedRun, bool isHub, bool canShowRankAdjustments)
        {
            if (difficultyTierVisualData.TryGetEntryForDifficultyTier(setDifficultyTierData.Guid, out DifficultyTierVisualEntry difficultyTierVisualEntry))
            {
                rankedRingImage.sprite = difficultyTierVisualEntry.hudRunRingSprite;
                rankedRunLevelIcon.sprite = difficultyTierVisualEntry.hudRankSprite;
                rankedRunLevelLabel.color = difficultyTierVisualEntry.rankLabelColor;
                 
                rankedRunLevelLocEvent.SetIntVariable("count", currentDifficultyLevel);
            }
            // The rank display shows for a ranked run or the hub, but the ring shows only for a
            // ranked run. For example, isHub true with isRankedRun false shows the rank without
            // the ring.
            rankDisplayContainer.SetActive(isRankedRun | isHub);
            rankedRingImage.gameObject.SetActive(isRankedRun);
            difficultyTierData = isRankedRun ? setDifficultyTierData : null;
            RedoNavigation();
        }
        
        /// <summary>
        /// Replaces the previous set rather than appending to it. All slots are hidden first, then
        /// the first min(count, slots) entries are shown in order. With five effects and three
        /// slots, the last two are dropped without a log.
        /// </summary>
        public void SetCombinerStatusEffects(IReadOnlyList<(Handle<StatusEffect>, StatusEffectData)> statusEffects, EntityHandle entHandle)
        {
            for (int i = 0; i < combinerButtons.Count; i++)
            {
                combinerButtons[i].gameObject.SetActive(false);
            }
            

            for (var i = 0; i < statusEffects.Count && i < combinerButtons.Count; i++)
            {
                (Handle<StatusEffect> handle, StatusEffectData statusEffectData) = statusEffects[i];
                
                combinerButtons[i].gameObject.SetActive(true);
                // The same entity handle is passed for both entity arguments.
                combinerButtons[i].SetStatusEffect(entHandle, entHandle, handle, statusEffectData);
            }
            
            RedoNavigation();
        }
        

        public override void SetLocked(bool setLocked)
        {
            isLocked = setLocked;
        }

        /// <summary>
        /// Builds one horizontal chain from active elements in this order: combiner slots from last
        /// to first, then daily slots, then stage slots, then the villain button at the end. The
        /// pooled list is returned when the using scope ends.
        /// </summary>
        private void RedoNavigation()
        {
            using UsingGenericPoolObject<List<GameUIButton>> pooled = GenericPools.GetList(out List<GameUIButton> setEnabledMutatorButtons);
            
            for (int i = combinerButtons.Count - 1; i >= 0; i--)
            {
                if (combinerButtons[i].gameObject.activeSelf)
                {
                    setEnabledMutatorButtons.Add(combinerButtons[i].Button);
                }
            }
            
            foreach (StatusEffectUI button in dailyChallengeMutatorButtons)
            {
                if (button.gameObject.activeSelf)
                {
                    setEnabledMutatorButtons.Add(button.Button);
                }
            }
            
            foreach (StatusEffectUI button in stageMutatorButtons)
            {
                if (button.gameObject.activeSelf)
                {
                    setEnabledMutatorButtons.Add(button.Button);
                }
            }
            
            if (villainAndRankedButton.gameObject.activeSelf)
            {                
                setEnabledMutatorButtons.Add(villainAndRankedButton);
            }

            NavigationHelper.SetButtonNavigation(NavigationHelper.Axis.Horizontal, setEnabledMutatorButtons);
        }
		
        /// <summary>
        /// Returns true only when some element handled the input. A wrong component type or a
        /// locked panel returns false at once, and only pointer or navigation enter and exit inputs
        /// are examined at all.
        /// </summary>
        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            HudRunInfoScreen.Components screenComps = comps as HudRunInfoScreen.Components;
            // The assert only logs, so the explicit null check below still prevents a null
            // dereference.
            Log.Assert(LogGroups.UI, screenComps != null);
            
            if (screenComps == null)
            {
                return false;
            }
            
            if (isLocked)
            {
                return false;
            }
            
            GameInputName inputName = inputSignal.InputName;
            bool isStartHover = inputName == GameInputName.PointerEnter || inputName == GameInputName.NavEnter;
            bool isStopHover = inputName == GameInputName.PointerExit || inputName == GameInputName.NavExit;
            
            if (isStartHover || isStopHover)
            {
                // Same anchor rule as the hover callbacks: modifiers if any stage or daily mutator
                // is shown.
                Transform tooltipTransform = stageMutatorIndex > 0 || dailyChallengeMutatorIndex > 0 ? tooltipPosModifiers : tooltipPosStandard;
                if (villainAndRankedButton.IsGameUIComponent(inputSignal.GameUI))
                {
                    if (isStartHover)
                    {
                        // Keys are localized at hover time, so the current language is used on
                        // each hover.
                        string titleText = screenComps.localizationRo.Localize(dailyTitleKey);
                        string descText = screenComps.localizationRo.Localize(dailyDescriptionKey);
                        OnVillainAndDifficultyTierHovered?.Invoke(villainData, difficultyTierData, tooltipTransform.position, titleText, descText);
                    }
                    else if (isStopHover)
                    {
                        OnElementUnhovered?.Invoke();
                    }
                    
                    // The villain button consumes both enter and exit, so the mutator and combiner
                    // slots never see those inputs.
                    return true;
                }
                // Offers the input to stage slots, then daily slots, then combiner slots; the
                // first slot that handles it stops the search.
                foreach (StatusEffectUI stageMutatorButton in stageMutatorButtons)
                {
                    if (stageMutatorButton.ApplyScreenInput(inputSignal))
                    {
                        return true;
                    }
                }
                foreach (StatusEffectUI dailyChallengeButton in dailyChallengeMutatorButtons)
                {
                    if (dailyChallengeButton.ApplyScreenInput(inputSignal))
                    {
                        return true;
                    }
                }
                foreach(StatusEffectUI combinerButton in combinerButtons)
                {
                    if (combinerButton.ApplyScreenInput(inputSignal))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
