/*
 * Drives the run-details panel. It shows the icon, label colour and tier number for both the
 * current and the highest difficulty tier, fills a fixed list of effect rows from the current
 * tier's helper data, and hosts a dropdown of rank choices. Initialize must run first, because
 * SetRankedRun and SetRankChoiceOptions return at once while the localization reader is null.
 * Update polls the dropdown every frame and reports a changed index through OnRankChoiceChanged.
 * ApplyScreenInput gives the dropdown first claim on input before it checks the close inputs.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using static LansaLix.Ares.WorldState;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class RunDetailsScreenVisual : BaseScreenVisual
    {
        public const string SceneName = "RunDetails";
        public const string ResourceName = "RunDetailsScreenVisual";
        
        [SerializeField] private GameUIButton xButton;
        [SerializeField] private DifficultyTierVisualData difficultyTierVisualData;
        [SerializeField] private Image currentDiveIcon;
        [SerializeField] private TextMeshProUGUI currentDiveLabel;
        [SerializeField] private LocalizeStringEvent currentDiveLocEvent;
        [SerializeField] private Image maxRankIcon;
        [SerializeField] private TextMeshProUGUI maxRankLabel;
        [SerializeField] private LocalizeStringEvent maxRankLocEvent;
        [SerializeField] private ArtemisDropdown rankChoiceDropdown;
        [SerializeField] private RectTransform effectDisplayContainer;
        [SerializeField] private GameObject noRankEntryMaxRank0;
        [SerializeField] private GameObject noRankEntryMaxDefault;
        /// <summary>
        /// Shares the current tier's emblem with the run-start screen; it is refreshed only when
        /// the current tier has a visual entry.
        /// </summary>
        [SerializeField] private RunRankUI runRankUI;
        
        [SerializeField] private List<RunStartScreenEffectDisplayUI> effectDisplays = new List<RunStartScreenEffectDisplayUI>();
        
        public Action OnCloseSelected;
        public Action<int> OnRankChoiceChanged;

        private LocalizationSystem.State.IReadonly localizationRo;
        /// <summary>
        /// Last dropdown index that was reported. Update compares the dropdown against it, so
        /// OnRankChoiceChanged fires once per change and not every frame.
        /// </summary>
        private int currentRankChoice;

        public override string GetResourceName()
        {
            return ResourceName;
        }

        public override Selectable FirstGamepadSelectable => rankChoiceDropdown.GetSelectable();
        
        private void Update()
        {
            // Polling means a change made in the dropdown is reported on the frame after it
            // happens, and only when the index really differs.
            if (rankChoiceDropdown.CurrentOptionIndex != currentRankChoice)
            {
                currentRankChoice = rankChoiceDropdown.CurrentOptionIndex;
                OnRankChoiceChanged?.Invoke(currentRankChoice);
            }
        }

        /// <summary>
        /// Gives every effect row its sprite-loading dependencies. Storing the localization reader
        /// here is what lets the later Set calls do any work.
        /// </summary>
        public void Initialize(EntityHandle setPlayerEntityHandle, ClientAssetDB setClientAssetDb, EventDB setEventDb, LocalizationSystem.State.IReadonly setLocalizationRo)
        {
            foreach (var effectDisplay in effectDisplays)
            {
                effectDisplay.Initialize(setPlayerEntityHandle, setClientAssetDb, setEventDb);
            }

            localizationRo = setLocalizationRo;
        }

        public void SetRankedRun(EntityHandle entityHandle, DifficultyTierData currentDifficultyTierData, DifficultyTierData maxDifficultyTierData, IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            // Without Initialize the whole call is skipped, and none of the visuals below change.
            if (localizationRo == null)
            {
                return;
            }
            
            // If the tier guid has no visual entry, the previous sprite, colour, count and
            // RunRankUI state stay as they were.
            if (difficultyTierVisualData.TryGetEntryForDifficultyTier(currentDifficultyTierData.Guid, out var currentEntry))
            {
                currentDiveIcon.sprite = currentEntry.runDetailsSprite;
                currentDiveLabel.color = currentEntry.rankLabelColor;
                LocalizationHelper.SetIntVariable(currentDiveLocEvent, "count", currentDifficultyTierData.TierNumber);

                runRankUI.Set(currentDifficultyTierData);
            }
            
            if (difficultyTierVisualData.TryGetEntryForDifficultyTier(maxDifficultyTierData.Guid, out var maxEntry))
            {
                maxRankIcon.sprite = maxEntry.runDetailsSprite;
                maxRankLabel.color = maxEntry.rankLabelColor;
                LocalizationHelper.SetIntVariable(maxRankLocEvent, "count", maxDifficultyTierData.TierNumber);
            }
            
            // One localization context, built with the StageMutator preview type, is shared by
            // every row filled below.
            var localizationContext = new GenericLocalizationContext(entityHandle, DamagePreviewType.StageMutator, worldStateRo, assetLibrary);

            // Clearing every row first keeps rows past the new helper count from showing text or
            // icons left from an earlier call.
            foreach (var display in effectDisplays) { display.Clear(); }

            // The loop is bounded by both counts. For example, with 5 helper datas and 3 rows,
            // only the first 3 helpers are shown and the other 2 are ignored.
            for (var i = 0; i < currentDifficultyTierData.HelperDatas.Count && i < effectDisplays.Count; i++)
            {
                var helperData = currentDifficultyTierData.HelperDatas[i];
                var display = effectDisplays[i];
                display.Set(entityHandle, helperData, localizationRo, localizationContext, worldStateRo, assetLibrary);
            }
            
            // Rows past the helper count are activated too, but Clear has made their label and
            // icon colours transparent.
            foreach (var display in effectDisplays) { display.gameObject.SetActive(true); }
            
            // True when the dropdown holds at most one option, such as when only the lowest rank
            // can be chosen.
            var hasOnlyZeroOption = rankChoiceDropdown.NumEntries <= 1;
            // With no helpers, exactly one of the two placeholder entries shows, chosen by
            // hasOnlyZeroOption. With any helpers, both placeholders are hidden.
            noRankEntryMaxRank0.SetActive(currentDifficultyTierData.HelperDatas.Count <= 0 && hasOnlyZeroOption);
            noRankEntryMaxDefault.SetActive(currentDifficultyTierData.HelperDatas.Count <= 0 && !hasOnlyZeroOption);
            // With no helpers, the rows activated just above are hidden again, so only a
            // placeholder is left.
            if (currentDifficultyTierData.HelperDatas.Count <= 0)
            {
                foreach (var display in effectDisplays) { display.gameObject.SetActive(false); }
            }

            SetVisible(true);
        }

        /// <summary>
        /// Option labels are localized from each tier's NameKey in list order. The dropdown is
        /// always filled but is shown only to the party leader.
        /// </summary>
        public void SetRankChoiceOptions(List<DifficultyTierData> options, int currentOption, bool isPartyleader)
        {
            if (localizationRo == null)
            {
                return;
            }
            
            // The pooled list is only valid inside this using block. SetOptions has to consume it
            // here.
            using(GenericPools.GetList(out List<string> optionText))
            {
                foreach (var difficultyTierData in options)
                {
                    var key = difficultyTierData.NameKey;
                    optionText.Add(localizationRo.Localize(key));
                }
                
                rankChoiceDropdown.gameObject.SetActive(isPartyleader);
                
                // Clamping in the event that the difficulty was lowered
                currentRankChoice = Math.Clamp(currentOption, 0, options.Count - 1);
                // The clamp above maps, for example, currentOption 4 with three options to 2.
                // Because currentRankChoice is stored before the dropdown is set to the same
                // index, the next Update sees no difference and does not raise
                // OnRankChoiceChanged.
                rankChoiceDropdown.SetOptions(optionText);
                rankChoiceDropdown.SetCurrentOption(currentRankChoice);
            }
        }
        
        /// <summary>
        /// Reuses the first pooled instance whose GameObject is inactive. A new one is instantiated
        /// under effectDisplayContainer only when every instance is active.
        /// </summary>
        private RunStartScreenEffectDisplayUI GetOrCreateEffectDisplay(PrefabPoolingHelper<RunStartScreenEffectDisplayUI> poolingHelper)
        {
            foreach (var prefab in poolingHelper.GetInstances())
            {
                if (prefab.gameObject.activeSelf == false) return prefab;
            }
            
            return poolingHelper.InstantiateNew(effectDisplayContainer.transform);
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            // A signal claimed by the dropdown, either by closing it or by its own input handling,
            // returns here and never reaches the close checks below.
            if (rankChoiceDropdown.TryClose(inputSignal) ||
                rankChoiceDropdown.ApplyScreenInput(inputSignal))
            {
                return true;
            }
            // The close button, EscapeScreen or BGeneric only invoke the callback; closing is left
            // to the owner. Returning false tells the caller the signal was not used.
            if (xButton.TryTrigger(inputSignal) || inputSignal.InputName == GameInputName.EscapeScreen || inputSignal.InputName == GameInputName.BGeneric)
            {
                OnCloseSelected?.Invoke();
                return true;
            }

            return false;
        }
    }
}
