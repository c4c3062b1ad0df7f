/*
 * Shows one party row: its member count against its maximum, its leader's name, and a rank icon
 * derived from a difficulty level. It also holds a join button whose trigger is reported through
 * ApplyScreenInput.
 */
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;

namespace LansaLix
{
    public sealed class PartyEntryUI : MonoBehaviour
    {
        [SerializeField] private RectTransform rt;
        [SerializeField] private TextMeshProUGUI partyLeaderLabel;
        [SerializeField] private ArtemisTextButton joinButton;
        [SerializeField] private LocalizeStringEvent partySizeLabelLocEvent;
        [SerializeField] private PartyRankIconUI partyRankIcon;

        public string PartyId { get; private set; } = string.Empty;

        public float Height => rt.sizeDelta.y;

        public void Set(PartyWrapper party, GlobalGameData globalGameData)
        {
            PartyId = party.partyId;

            LocalizationHelper.SetIntVariable(partySizeLabelLocEvent, "partySize",
                party.members.Length);
            LocalizationHelper.SetIntVariable(partySizeLabelLocEvent, "maxSize",
                party.maxSize);

            // The icon and label are reset first, so a party without a leader shows neither.
            partyRankIcon.gameObject.SetActive(false);
            partyLeaderLabel.SetText(string.Empty);
            PartyMember leader = null;
            // The loop does not stop at the first leader; if several members are flagged, the last
            // one wins.
            for (int memberIndex = 0; memberIndex < party.members.Length; ++memberIndex)
            {
                var member = party.members[memberIndex];
                if (!member.isLeader)
                {
                    continue;
                }

                leader = member;
                partyLeaderLabel.SetText(member.characterDisplayName);
            }

            if (leader != null)
            {
                // An override above -1 replaces the leader's level. An override of 3 gives 3,
                // while -1 with a leader at 5 gives 5.
                int difficultyLevel = party.rankedModeDifficultyLevelOverride > -1 
                    ? party.rankedModeDifficultyLevelOverride 
                    : leader.rankedModeDifficultyLevel;
                partyRankIcon.gameObject.SetActive(true);
                partyRankIcon.Set(DifficultyHelper.GetDifficultyTierData(globalGameData, difficultyLevel,
                    out _));
            }
        }

        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        public bool ApplyScreenInput(InputSignal inputSignal)
        {
            // Returns true only when the join button consumes the input; no party action is taken
            // here.
            if (joinButton.TryTrigger(inputSignal))
            {
                return true;
            }

            return false;
        }
    }
}
