/*
 * A player-interaction panel shows a player's name and Invite, Block and Report buttons, and turns
 * button presses into callbacks that carry the player's name and id. Set stores the player's
 * details, switches the block label between block and unblock, enables Invite only in the hub and
 * links the three buttons for vertical navigation. ApplyScreenInput closes the panel on the X
 * button or the generic B input. The three action buttons only respond once Set has stored a
 * non-empty player id.
 */
using TMPro;
using LansaLix.EcsEventSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class PlayerInteractScreenVisual : BaseScreenVisual
    {
        public const string ResourceName = "PlayerInteractScreenVisual";

        [SerializeField] private GameUIButton xButton = null;
        [SerializeField] private TextMeshProUGUI playerNameLabel = null;
        [SerializeField] private ArtemisTextButton inviteButton = null;
        [SerializeField] private ArtemisTextButton blockButton = null;
        [SerializeField] private ArtemisTextButton reportButton = null;
        /// <summary>
        /// These two strings take turns as the block button's label, chosen in Set from whether the
        /// player is already blocked.
        /// </summary>
        [SerializeField] private LocalizedString blockLocString = null;
        [SerializeField] private LocalizedString unblockLocString = null;

        public System.Action OnXButtonSelected = null;
        public System.Action<string> OnInviteButtonSelected = null;
        public System.Action<string, string, bool> OnBlockButtonSelected = null;
        public System.Action<string, string> OnReportButtonSelected = null;

        /// <summary>
        /// These three fields hold the values from the last Set call, so the callbacks report the
        /// player the panel was last set up for.
        /// </summary>
        private string playerDisplayName = string.Empty;
        private string playerId = string.Empty;
        private bool isBlockedPlayer = false;

        public override string GetResourceName()
        {
            return ResourceName;
        }

        public override Selectable FirstGamepadSelectable
        {
            get
            {
                // When the invite button is not in its default state, for example when it is
                // disabled outside the hub, gamepad focus starts on the block button instead.
                if (inviteButton.State != GameUIButton.StateType.Default)
                {
                    return blockButton.GetSelectable();
                }
                return inviteButton.GetSelectable();
            }
        }

        public void Set(bool inHub, string setPlayerDisplayName, string setPlayerId, bool setIsBlockedPlayer)
        {
            playerDisplayName = setPlayerDisplayName;
            playerId = setPlayerId;
            isBlockedPlayer = setIsBlockedPlayer;

            // The label is only swapped when the block button exposes a localization event;
            // otherwise its text stays as it was.
            if (blockButton.TryGetLabel(out TextMeshProUGUI label, out LocalizeStringEvent locEvent))
            {
                locEvent.StringReference = setIsBlockedPlayer ? unblockLocString : blockLocString;
            }

            // Invite works only in the hub, and the Unity interactable flag is set alongside the
            // visual state.
            inviteButton.SetState(inHub ? GameUIButton.StateType.Default : GameUIButton.StateType.Disabled, false);
            inviteButton.Button.interactable = inHub;
            playerNameLabel.SetText(setPlayerDisplayName, true);

            // Navigation runs top to bottom from invite to block to report.
            NavigationHelper.SetButtonNavigation(NavigationHelper.Axis.Vertical, new GameUIButton[3] { inviteButton, blockButton, reportButton });
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            // Closing is checked before the player id, so the panel can still be closed if Set was
            // never called or got an empty id.
            if (xButton.TryTrigger(inputSignal) || inputSignal.InputName == GameInputName.BGeneric)
            {
                OnXButtonSelected?.Invoke();
                return true;
            }
            
            // With an empty id none of the action buttons fire, and the input falls through to the
            // false return.
            if (!string.IsNullOrEmpty(playerId))
            {
                if (inviteButton.TryTrigger(inputSignal))
                {
                    OnInviteButtonSelected?.Invoke(playerId);
                    return true;
                }
                if (blockButton.TryTrigger(inputSignal))
                {
                    // The blocked flag stored by Set goes along with the name and id, matching
                    // whichever label the button showed.
                    OnBlockButtonSelected?.Invoke(playerDisplayName, playerId, isBlockedPlayer);
                    return true;
                }
                if (reportButton.TryTrigger(inputSignal))
                {
                    OnReportButtonSelected?.Invoke(playerDisplayName, playerId);
                    return true;
                }
            }
            
            return false;
        }
    }
}
