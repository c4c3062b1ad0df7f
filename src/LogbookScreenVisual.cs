/*
 * Shows one of four tab roots at a time and routes gamepad input among them. Initialize sets up
 * the collection area and opens the VictoryBoard tab. The tab field drives both which root is
 * active and which element gets first gamepad focus. During the end-of-run sequence, the animation
 * controller receives this screen and the inner areas, and input is ignored while it reports an
 * animation in progress.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// The logbook's visual: one tab shown at a time (LB and RB go through them), the collection
    /// panel, and the end-of-run sequence over the tabs.
    /// </summary>
    public sealed class LogbookScreenVisual : BaseScreenVisual
    {
        public const string ResourceName = nameof(LogbookScreenVisual);

        public enum Tab
        {
            VictoryBoard,
            Season,
            Collection,
            Leaderboard,
        }

        [SerializeField] private GameObject victoryBoardTab;
        [SerializeField] private GameObject seasonTab;
        [SerializeField] private GameObject collectionTab;
        [SerializeField] private GameObject leaderboardTab;
        [SerializeField] private List<LeaderboardEntryUI> leaderboardEntries = new List<LeaderboardEntryUI>();
        [SerializeField] private GameUIButton xButton;
        [SerializeField] private VictoryBoardInnerAreaUI victoryBoardInnerAreaUI;
        [SerializeField] private SeasonInnerAreaUI seasonInnerAreaUI;
        [SerializeField] private CollectionInnerAreaUI collectionInnerAreaUI;
        [SerializeField] private LogbookScreenAnimationController animationController;

        public Action OnCloseSelected;

        private Tab tab;

        public override string GetResourceName() => ResourceName;

        /// <summary>
        /// On the Collection tab, focus starts inside the collection area; on every other tab it
        /// starts on the close button.
        /// </summary>
        public override Selectable FirstGamepadSelectable => tab == Tab.Collection ? collectionInnerAreaUI.GetFirstGamepadSelectable() : xButton.GetSelectable();

        public void Initialize(EntityHandle playerEntHandle, PlayerCollectionsWrapper playerCollectionsWrapper, IReadOnlyList<CharacterClassData> characterClassDataList,
            ClientAssetDB clientAssetDb, EventDB eventDb, LocalizationSystem.State.IReadonly localizationRo)
        {
            collectionInnerAreaUI.Initialize(playerEntHandle, playerCollectionsWrapper, characterClassDataList, clientAssetDb, eventDb, localizationRo);
            // This sets the active flag on all four tab roots, so the screen opens on VictoryBoard
            // whatever the prefab's initial state was.
            SetNextTab(Tab.VictoryBoard);
        }

        public void RefreshCollections(PlayerCollectionsWrapper playerCollectionsWrapper)
        {
            collectionInnerAreaUI.RefreshCollectionsWrapper(playerCollectionsWrapper);
        }

        public void PlayEndRunSequence(bool isDailyChallenge, PlayerSeasonWrapper playerSeasonWrapper, PlayerQuestsWrapper playerQuestsWrapper, List<EquipmentData> vestigesMastered)
        {
            animationController.PlayEndRunSequence(isDailyChallenge, playerSeasonWrapper, playerQuestsWrapper, vestigesMastered, this,
                seasonInnerAreaUI, victoryBoardInnerAreaUI, collectionInnerAreaUI);
        }

        public void SetNextTab(Tab tab)
        {
            this.tab = tab;
            // Each root compares against a different enum value, so exactly one of the four stays
            // active.
            victoryBoardTab.SetActive(tab == Tab.VictoryBoard);
            seasonTab.SetActive(tab == Tab.Season);
            collectionTab.SetActive(tab == Tab.Collection);
            leaderboardTab.SetActive(tab == Tab.Leaderboard);
        }

        public void InitializeLeaderboardEntries()
        {
            // Initialize does not call this, so leaderboard entries are set up only when a caller
            // asks.
            foreach (LeaderboardEntryUI entry in leaderboardEntries)
            {
                entry.Initialize();
            }
        }

        /// <summary>
        /// The end-of-run sequence takes no input. Typing in the collection's search takes every
        /// input; otherwise the tabs and close come before the collection's own inputs.
        /// </summary>
        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            // Returning false while animating leaves the input unhandled for the caller.
            if (animationController.IsAnimationInProgress)
            {
                return false;
            }
            if (collectionInnerAreaUI.IsConsumingInputs())
            {
                return collectionInnerAreaUI.ApplyScreenInput(inputSignal);
            }
            if (inputSignal.InputName == GameInputName.LBGeneric || inputSignal.InputName == GameInputName.RBGeneric)
            {
                // This relies on Tab values running 0, 1, 2, 3 with no gaps.
                int numTabs = Enum.GetValues(typeof(Tab)).Length;
                // RB adds 1, and LB adds numTabs - 1, which is -1 modulo 4 without going negative.
                // From VictoryBoard (0), LB gives (0 + 3) % 4 = 3, which is Leaderboard; from
                // Leaderboard (3), RB gives (3 + 1) % 4 = 0.
                SetNextTab((Tab)(((int)tab + (inputSignal.InputName == GameInputName.RBGeneric ? 1 : numTabs - 1)) % numTabs));
                return true;
            }
            // Because tab switching is checked first, LB and RB never reach the collection area
            // unless its search is consuming input.
            if (tab == Tab.Collection && collectionInnerAreaUI.ApplyScreenInput(inputSignal))
            {
                return true;
            }
            // TryTrigger is checked first, so the close button handles the input before B or
            // Escape are tested; all three paths close the screen.
            if (xButton.TryTrigger(inputSignal) || inputSignal.InputName == GameInputName.BGeneric || inputSignal.InputName == GameInputName.EscapeScreen)
            {
                OnCloseSelected?.Invoke();
                return true;
            }
            return false;
        }
    }
}
