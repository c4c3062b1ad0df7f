/*
 * Lists the player's friends as pooled entries stacked vertically, each with an invite button, and
 * throttles requests to refresh that list. Initialize must run first because it creates the entry
 * pool, and Set and ApplyScreenInput do nothing until that pool exists. Set rebuilds the entries,
 * resizes the scroll content, wires vertical gamepad navigation and records when the list arrived.
 * ApplyScreenInput forwards input to the entries and then to the refresh button. A refresh press
 * disables that button, shows the spinner and raises OnRequestFriendListsRefresh, and the next Set
 * re-enables the button.
 */
using System;
using System.Collections.Generic;
using LansaLix.ReplaySystem;
using SystemTime = LansaLix.ReplaySystem.SystemTime;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class FriendsInnerAreaUI : MonoBehaviour
    {
        [SerializeField] private float padding = 6.0f;
        [SerializeField] private Spinner joinSpinner;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform viewportContentRt;
        [SerializeField] private FriendEntryUI friendEntryPrefab;
        [SerializeField] private ArtemisTextButton refreshButton;

        private const int DefaultTimeBetweenFriendListRefresh = 1;
        /// <summary>
        /// When the incoming list holds more than this many friends, offline friends get no entry
        /// at all.
        /// </summary>
        private const int MaxFriendCountShowOfflineThreshold = 100;

        private PrefabPoolingHelper<FriendEntryUI> prefabPoolingHelper;

        private readonly List<GameUIButton> inviteButtons = new List<GameUIButton>();

        /// <summary>
        /// This starts at default(DateTime), so a refresh check made before any list has arrived
        /// sees a huge elapsed time and passes.
        /// </summary>
        private DateTime dateTimeLastReceivedFriendList;
        private int cooldownDurationFriendListRefresh = DefaultTimeBetweenFriendListRefresh;

        public Action<PlatformFriend> OnInviteButtonPressed;
        public Action OnRequestFriendListsRefresh;

        public Selectable FirstGamepadSelectable
        {
            get
            {
                // Returns the first visible, enabled button in list order. It falls back to the
                // refresh button when no entry qualifies, which includes an empty list.
                foreach (var inviteButton in inviteButtons)
                {
                    if (inviteButton.gameObject.activeSelf && inviteButton.State == GameUIButton.StateType.Enabled)
                    {
                        return inviteButton.GetSelectable();
                    }
                }

                return refreshButton.GetSelectable();
            }
        }

        public void Initialize()
        {
            if (prefabPoolingHelper == null)
            {
                prefabPoolingHelper = new PrefabPoolingHelper<FriendEntryUI>(friendEntryPrefab);
            }

            refreshButton.SetState(GameUIButton.StateType.Enabled, false);
            SetSpinnerVisible(false);
        }

        public void Set(IReadOnlyList<PlatformFriend> invitees, bool isPlayerAllowedToUseInvite, string currentPartyId)
        {
            if (prefabPoolingHelper == null)
            {
                return;
            }

            // Every pooled entry is cleared first, so entries left over from a longer earlier list
            // stay empty.
            foreach (var instance in prefabPoolingHelper.GetInstances())
            {
                instance.Clear();
            }

            inviteButtons.Clear();

            // Entries are laid out top-down with negative y. For padding 6 and two entries 40
            // high, yPos goes -6, -52, -98, and the content height becomes 98.
            float yPos = -padding;
            int creationIndex = 0;
            foreach (var invitee in invitees)
            {
                // The threshold tests the full list count. 150 friends with 30 online yields 30
                // entries, while a list of 100 shows everyone.
                if (invitees.Count > MaxFriendCountShowOfflineThreshold && !invitee.isOnline)
                {
                    continue;
                }

                // Create more instances if required
                while (creationIndex >= prefabPoolingHelper.GetNumInstances())
                {
                    prefabPoolingHelper.InstantiateNew(viewportContentRt);
                }

                var entry = prefabPoolingHelper.GetAtIndex(creationIndex);
                if (entry != null)
                {
                    bool isInviteAllowed = isPlayerAllowedToUseInvite && invitee.partyId != currentPartyId;
                    // Each lambda captures this invitee and this entry, so each pooled entry
                    // reports its own friend.
                    entry.OnInviteButtonPressed = () => { OnInviteButtonPressed?.Invoke(invitee); };
                    entry.OnInviteButtonNavEnter = () =>
                        scrollRect.FrameElementInViewportForGamepad(entry.RectTransform, padding);
                    entry.Set(invitee, isInviteAllowed, yPos);
                    GameUIButton button = entry.InviteButton;
                    // When the entry hides its invite button, its fallback button takes the
                    // navigation slot instead. This keeps inviteButtons aligned one-to-one with
                    // the shown entries.
                    if (!button.gameObject.activeSelf)
                    {
                        button = entry.FallbackButton;
                    }

                    inviteButtons.Add(button);
                    yPos -= entry.Height + padding;

                    creationIndex++;
                }
            }

            viewportContentRt.sizeDelta =
                new Vector2(viewportContentRt.sizeDelta.x, Mathf.Abs(yPos));
            scrollRect.verticalNormalizedPosition = 1f;

            refreshButton.SetState(GameUIButton.StateType.Enabled, false);
            SetSpinnerVisible(false);
            // The refresh cooldown is measured from this moment.
            dateTimeLastReceivedFriendList = SystemTime.DateTime.Now;

            NavigationHelper.SetButtonNavigation(NavigationHelper.Axis.Vertical, inviteButtons, true);
        }

        public void SetSpinnerVisible(bool isVisible)
        {
            joinSpinner.SetVisible(isVisible);
        }

        private bool AllowFriendsRefresh()
        {
            // With the window at 1, a check 0.5 s after the last list fails and widens the window
            // to 2. Further failed checks raise it to 4, then 8, then 10, because 16 is capped at
            // 10. A check made after the window has passed allows the refresh and resets the
            // window to 1.
            if ((SystemTime.DateTime.Now - dateTimeLastReceivedFriendList).TotalSeconds >
                cooldownDurationFriendListRefresh)
            {
                cooldownDurationFriendListRefresh = DefaultTimeBetweenFriendListRefresh;
                return true;
            }

            // Throttle future requests if they are occurring too rapidly
            cooldownDurationFriendListRefresh =
                Mathf.Min(cooldownDurationFriendListRefresh * 2, DefaultTimeBetweenFriendListRefresh * 10);
            return false;
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            if (prefabPoolingHelper == null)
            {
                return false;
            }

            // The first entry that consumes the input stops all further handling.
            foreach (var instance in prefabPoolingHelper.GetInstances())
            {
                if (instance.ApplyScreenInput(inputSignal))
                {
                    return true;
                }
            }

            // AllowFriendsRefresh runs before the button test, so every input that reaches this
            // point updates the throttle, not only refresh presses. The Y button counts only while
            // the refresh button is enabled.
            if (AllowFriendsRefresh() &&
                (refreshButton.TryTrigger(inputSignal) ||
                 refreshButton.State == GameUIButton.StateType.Enabled &&
                 inputSignal.GetDidPressThisFrame(GameInputName.YGeneric)))
            {
                refreshButton.SetState(GameUIButton.StateType.Disabled, false);
                SetSpinnerVisible(true);
                OnRequestFriendListsRefresh?.Invoke();
                return true;
            }

            return false;
        }
    }
}
