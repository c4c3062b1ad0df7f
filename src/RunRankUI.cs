/*
 * Shows one rank badge: frame sprite, emblem sprite, label colour, the emblem's vertical offset
 * and a localized name. The values come either from a difficulty tier's visual entry or from fixed
 * daily-challenge assets. useRunDetailsIcons picks which of each entry's two sprite sets is used,
 * so the same component serves both the run-start screen and the run-details screen.
 */
using System;
using LansaLix.Ares.SharedSOs;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    // Used on RunStartScreenVisual and RunDetailsScreenVisual
    public sealed class RunRankUI : MonoBehaviour
    {
        [SerializeField] private DifficultyTierVisualData difficultyTierVisualData;
        [SerializeField] private bool useRunDetailsIcons;
        /// <summary>
        /// Emblem Y offset used for unranked or legendary tiers and always for the daily challenge.
        /// </summary>
        [SerializeField, Range(-50, 50)] private float rankedEmblemDefaultOffset = -1;
        /// <summary>
        /// Emblem Y offset used for every tier whose entry is neither unranked nor legendary.
        /// </summary>
        [SerializeField, Range(-50, 50)] private float rankedEmblemNonUnrankedNonLegendaryOffset;
        [SerializeField] private Image rankFrame;
        [SerializeField] private RectTransform rankIconRt;
        [SerializeField] private Image rankIcon;
        [SerializeField] private TextMeshProUGUI rankLabel;
        [SerializeField] private LocalizeStringEvent rankLocEvent;
        
        [Header("Daily Challenge - Run Start only")]
        [SerializeField] private LocalizedString dailyChallengeLocString;
        [SerializeField] private Sprite dailyChallengeEmblem;
        [SerializeField] private Sprite dailyChallengeFrame;
        [SerializeField] private Color dailyChallengeLabelColor = Color.white;
        
        public void Set(DifficultyTierData difficultyTierData)
        {
            // An unknown tier guid leaves the badge completely untouched. It is not even
            // activated, so an inactive badge stays hidden.
            if (difficultyTierVisualData.TryGetEntryForDifficultyTier(difficultyTierData.Guid, out var entry))
            {
                gameObject.SetActive(true);
                
                rankIcon.sprite = useRunDetailsIcons ? entry.runDetailsEmblem : entry.runStartEmblem;
                rankFrame.sprite = useRunDetailsIcons ? entry.runDetailsFrame : entry.runStartFrame;
                rankLabel.color = entry.rankLabelColor;
                // Only Y changes, and X keeps its layout value. For example, a legendary entry
                // takes rankedEmblemDefaultOffset, which is -1 unless set otherwise.
                rankIconRt.anchoredPosition = new Vector2(rankIconRt.anchoredPosition.x, !entry.isUnrankedOrLegendary ? rankedEmblemNonUnrankedNonLegendaryOffset : rankedEmblemDefaultOffset);
                // A new LocalizedString is built from the tier's table name and key on each call,
                // replacing whatever reference was set before, including the daily-challenge one.
                rankLocEvent.StringReference = new LocalizedString(difficultyTierData.GetLocTableName(), difficultyTierData.NameKey);
            }
        }

        /// <summary>
        /// Needs no lookup, so unlike Set it always activates and fills the badge.
        /// </summary>
        public void SetDailyChallenge()
        {
            gameObject.SetActive(true);
                
            rankIcon.sprite = dailyChallengeEmblem;
            rankFrame.sprite = dailyChallengeFrame;
            rankLabel.color = dailyChallengeLabelColor;
            rankIconRt.anchoredPosition = new Vector2(rankIconRt.anchoredPosition.x, rankedEmblemDefaultOffset);
            rankLocEvent.StringReference = dailyChallengeLocString;
        }
    }
}
