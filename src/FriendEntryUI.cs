using System;
using TMPro;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// One friend in the friends list: their name, and an invite button if they play this game or
    /// a placeholder button if not.
    /// </summary>
    public sealed class FriendEntryUI : MonoBehaviour
    {
        [SerializeField] private RectTransform rt;
        [SerializeField] private TextMeshProUGUI displayNameLabel;
        [SerializeField] private GameUIButton inviteButton;
        [SerializeField] private GameUIButton fallbackButton;

        public Action OnInviteButtonPressed;
        public Action OnInviteButtonNavEnter;

        public RectTransform RectTransform => rt;
        public float Height => rt.sizeDelta.y;
        public GameUIButton InviteButton => inviteButton;
        public GameUIButton FallbackButton => fallbackButton;

        /// <summary>
        /// Shows the friend at yPos below the top of the list; the invite button is disabled when
        /// inviting is not allowed.
        /// </summary>
        public void Set(PlatformFriend friend, bool isInviteAllowed, float yPos)
        {
            gameObject.SetActive(true);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, yPos);
            displayNameLabel.SetText(friend.displayName);
            inviteButton.gameObject.SetActive(friend.isPlayingArtemis);
            fallbackButton.gameObject.SetActive(!friend.isPlayingArtemis);
            inviteButton.SetState(isInviteAllowed ? GameUIButton.StateType.Enabled : GameUIButton.StateType.Disabled, false);
        }

        public void Clear()
        {
            gameObject.SetActive(false);
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            if (!gameObject.activeSelf)
            {
                return false;
            }
            if (inviteButton.TryTrigger(inputSignal))
            {
                OnInviteButtonPressed?.Invoke();
                return true;
            }
            if (inputSignal.InputName == GameInputName.NavEnter && inviteButton.IsGameUIComponent(inputSignal.GameUI))
            {
                OnInviteButtonNavEnter?.Invoke();
                return true;
            }
            return false;
        }
    }
}
