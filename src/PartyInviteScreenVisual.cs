/*
 * Hosts the party invite window's two tabs, a parties area and a friends area, and relays their
 * callbacks upward through its public delegates. The owner must set those delegates before
 * Initialize, which hands them to the inner areas. ApplyScreenInput routes input in a fixed order:
 * tab switches, then the parties area, then the friends area, then the close button and back
 * inputs.
 */
using System;
using System.Collections.Generic;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

namespace LansaLix
{
    using static PartySystem.State;

    public sealed class PartyInviteScreenVisual : BaseScreenVisual
    {
        public const string ResourceName = nameof(PartyInviteScreenVisual);

        public enum Tab
        {
            None,
            Parties,
            Friends,
        }

        [SerializeField] private ArtemisTextButton partiesButton;
        [SerializeField] private ArtemisTextButton friendsButton;
        [SerializeField] private GameUIButton xButton;
        [SerializeField] private PartiesInnerAreaUI partiesInnerAreaUI;
        [SerializeField] private FriendsInnerAreaUI friendsInnerAreaUI;

        public Action<EventReference?> OnXButtonPressed;
        public Action<MatchmakingPool, MatchmakingPartySize> Party_OnStartMatchmaking;
        public Action<PlatformFriend> Friends_OnInviteButtonPressed;
        public Action Friends_OnRequestFriendListsRefresh;

        /// <summary>
        /// Starts at None, so the first SetTab to Parties or Friends always applies.
        /// </summary>
        private Tab lastTab;

        public override string GetResourceName() => ResourceName;

        public override Selectable FirstGamepadSelectable
        {
            get
            {
                // The parties area wins when it is active; null is returned when neither area is
                // active.
                if (partiesInnerAreaUI.gameObject.activeSelf)
                {
                    return partiesInnerAreaUI.FirstGamepadSelectable;
                }

                if (friendsInnerAreaUI.gameObject.activeSelf)
                {
                    return friendsInnerAreaUI.FirstGamepadSelectable;
                }

                return null;
            }
        }

        public void Initialize()
        {
            // Copies each delegate's current value, so reassigning a public delegate after this
            // call does not reach the inner areas.
            partiesInnerAreaUI.OnStartMatchmaking = Party_OnStartMatchmaking;
            partiesInnerAreaUI.Initialize();
            
            friendsInnerAreaUI.OnInviteButtonPressed = Friends_OnInviteButtonPressed;
            friendsInnerAreaUI.OnRequestFriendListsRefresh = Friends_OnRequestFriendListsRefresh;
            friendsInnerAreaUI.Initialize();
        }

        public void SetFriendsArea(IReadOnlyList<PlatformFriend> platformFriends, bool isPlayerAllowedToUseInvite,
            string currentPartyId)
        {
            friendsInnerAreaUI.Set(platformFriends, isPlayerAllowedToUseInvite, currentPartyId);
        }

        public void SetPartiesArea(bool isMatchmakingAllowed)
        {
            partiesInnerAreaUI.Set(isMatchmakingAllowed);
        }

        public void SetTab(Tab tab)
        {
            // Re-selecting the current tab returns early, so navigation focus is not reset.
            if (lastTab == tab)
            {
                return;
            }

            lastTab = tab;
            partiesButton.SetState(tab == Tab.Parties ? GameUIButton.StateType.Active : GameUIButton.StateType.Enabled);
            partiesInnerAreaUI.gameObject.SetActive(tab == Tab.Parties);
            friendsButton.SetState(tab == Tab.Friends ? GameUIButton.StateType.Active : GameUIButton.StateType.Enabled);
            friendsInnerAreaUI.gameObject.SetActive(tab == Tab.Friends);

            // This runs after the areas are toggled, so FirstGamepadSelectable picks from the
            // newly active area.
            NavigationHelper.SetNavigationSelectable(FirstGamepadSelectable);
        }

        public void SetFriendsSpinnerVisible(bool isVisible)
        {
            friendsInnerAreaUI.SetSpinnerVisible(isVisible);
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            // Shoulder buttons are matched by input name only, so any signal carrying LB or RB
            // switches tabs.
            if (partiesButton.TryTrigger(inputSignal) || inputSignal.InputName == GameInputName.LBGeneric)
            {
                SetTab(Tab.Parties);
                return true;
            }

            if (friendsButton.TryTrigger(inputSignal) || inputSignal.InputName == GameInputName.RBGeneric)
            {
                SetTab(Tab.Friends);
                return true;
            }


            // Both inner areas are offered the input without checking which tab is active, with
            // the parties area first.
            if (partiesInnerAreaUI.ApplyScreenInput(inputSignal))
            {
                return true;
            }

            if (friendsInnerAreaUI.ApplyScreenInput(inputSignal))
            {
                return true;
            }

            if (xButton.TryTrigger(inputSignal))
            {
                // A click on X passes no sound. Escape and B pass the button's selected audio
                // event, so the screen plays it before closing.
                OnXButtonPressed?.Invoke(null);
                return true;
            }

            if (inputSignal.InputName == GameInputName.EscapeScreen
                || inputSignal.InputName == GameInputName.BGeneric)
            {
                OnXButtonPressed?.Invoke(xButton.GetButtonSelectedAudioEvent());
                return true;
            }

            return false;
        }
    }
}
