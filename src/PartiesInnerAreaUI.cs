/*
 * Lets the player pick matchmaking pools and party sizes with six checkboxes and then start a
 * search. Initialize checks every box and builds gamepad navigation. Set shows either the search
 * button or the in-party object. ApplyScreenInput offers input to each control in a fixed order
 * and recomputes the search button state after any toggle. On search it packs the checked boxes
 * into pool and size flags for OnStartMatchmaking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    using static PartySystem.State;

    public sealed class PartiesInnerAreaUI : MonoBehaviour
    {
        [SerializeField] private MatchmakingFrameUI matchmakingUnranked;
        [SerializeField] private MatchmakingFrameUI matchmakingRanked;
        [SerializeField] private MatchmakingFrameUI matchmakingDaily;

        [SerializeField] private ArtemisTextButton searchButton;
        [SerializeField] private GameObject inPartyObject;

        [SerializeField] private CheckboxUI partyControl2P;
        [SerializeField] private CheckboxUI partyControl3P;
        [SerializeField] private CheckboxUI partyControl4P;

        public Action<MatchmakingPool, MatchmakingPartySize> OnStartMatchmaking;

        public Selectable FirstGamepadSelectable => matchmakingUnranked.Button.GetSelectable();

        public void Initialize()
        {
            matchmakingUnranked.Set(true);
            matchmakingRanked.Set(true);
            matchmakingDaily.Set(true);
            partyControl2P.Set(true);
            partyControl3P.Set(true);
            partyControl4P.Set(true);

            // The pooled list is only used inside this using block, which disposes the handle that
            // GetList returns.
            using (GenericPools.GetList(out List<GameUIButton> buttons))
            {
                buttons.Add(matchmakingUnranked.Button);
                buttons.Add(matchmakingRanked.Button);
                buttons.Add(matchmakingDaily.Button);
                buttons.Add(partyControl2P.Button);
                buttons.Add(partyControl3P.Button);
                buttons.Add(partyControl4P.Button);

                // List order matters here: the three pool buttons come first and the three
                // party-size buttons after, laid out as a grid with 2 as the grid argument.
                NavigationHelper.SetGridButtonNavigationRowFirst(buttons, 2,
                    false);

                // These overrides point one navigation direction from every party-size box to the
                // search button, and point the search button back to the 2P box.
                partyControl2P.Button.SetOverrideNavigation(null, searchButton.GetSelectable());
                partyControl3P.Button.SetOverrideNavigation(null, searchButton.GetSelectable());
                partyControl4P.Button.SetOverrideNavigation(null, searchButton.GetSelectable());
                searchButton.SetOverrideNavigation(partyControl2P.Button.GetSelectable());
            }
        }

        public void Set(bool isMatchmakingAllowed)
        {
            // Only the pool frames are locked; the party-size boxes stay interactable either way.
            searchButton.gameObject.SetActive(isMatchmakingAllowed);
            inPartyObject.SetActive(!isMatchmakingAllowed);
            matchmakingUnranked.SetInteractable(isMatchmakingAllowed);
            matchmakingRanked.SetInteractable(isMatchmakingAllowed);
            matchmakingDaily.SetInteractable(isMatchmakingAllowed);
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            // Each control gets the input in turn, and the first that consumes it ends the method.
            // Toggles then refresh the search button state.
            if (matchmakingUnranked.ApplyScreenInput(inputSignal))
            {
                SetSearchButtonState();
                return true;
            }

            if (matchmakingRanked.ApplyScreenInput(inputSignal))
            {
                SetSearchButtonState();
                return true;
            }

            if (matchmakingDaily.ApplyScreenInput(inputSignal))
            {
                SetSearchButtonState();
                return true;
            }

            if (partyControl2P.TryTrigger(inputSignal))
            {
                SetSearchButtonState();
                return true;
            }

            if (partyControl3P.TryTrigger(inputSignal))
            {
                SetSearchButtonState();
                return true;
            }

            if (partyControl4P.TryTrigger(inputSignal))
            {
                SetSearchButtonState();
                return true;
            }

            if (searchButton.TryTrigger(inputSignal))
            {
                // Flags start at Invalid, and each checked box ORs in its value. For example,
                // unranked and daily with 2P and 4P give Quick|Daily and Two|Four.
                MatchmakingPool poolsToJoin = MatchmakingPool.Invalid;
                MatchmakingPartySize partySizes = MatchmakingPartySize.Invalid;
                if (partyControl2P.IsChecked)
                {
                    partySizes |= MatchmakingPartySize.Two;
                }

                if (partyControl3P.IsChecked)
                {
                    partySizes |= MatchmakingPartySize.Three;
                }

                if (partyControl4P.IsChecked)
                {
                    partySizes |= MatchmakingPartySize.Four;
                }

                if (matchmakingUnranked.IsChecked)
                {
                    poolsToJoin |= MatchmakingPool.Quick;
                }

                if (matchmakingRanked.IsChecked)
                {
                    poolsToJoin |= MatchmakingPool.Deep;
                }

                if (matchmakingDaily.IsChecked)
                {
                    poolsToJoin |= MatchmakingPool.Daily;
                }

                // With no pool or no size selected, nothing is started, but the input still counts
                // as consumed.
                if (poolsToJoin != MatchmakingPool.Invalid && partySizes != MatchmakingPartySize.Invalid)
                {
                    OnStartMatchmaking?.Invoke(poolsToJoin, partySizes);
                }

                return true;
            }

            return false;
        }

        private void SetSearchButtonState()
        {
            // The search button is enabled only when at least one pool and at least one party size
            // are checked.
            var isEnabled = (matchmakingUnranked.IsChecked || matchmakingRanked.IsChecked ||
                             matchmakingDaily.IsChecked) &&
                            (partyControl2P.IsChecked || partyControl3P.IsChecked || partyControl4P.IsChecked);
            searchButton.SetState(isEnabled ? GameUIButton.StateType.Enabled : GameUIButton.StateType.Disabled);
        }
    }
}
