/*
 * Fills one leaderboard row: rank, score and run duration go through LocalizeStringEvent
 * variables, player names become a multi-line label, and its icons and texts are recolored.
 * Initialize resets those colors to the default; Set writes every field, recolors the row and
 * activates it, so a row can be refilled by calling Set again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    public sealed class LeaderboardEntryUI : MonoBehaviour
    {
        [SerializeField]
        private LocalizeStringEvent rankLocEvent;

        [SerializeField]
        private TextMeshProUGUI playerNameLabel;

        [SerializeField]
        private LocalizeStringEvent scoreLocEvent;

        [SerializeField]
        private LocalizeStringEvent timeLabel;

        [SerializeField]
        private Image horizontalRule;

        [SerializeField]
        private Color defaultColor = Color.white;

        [SerializeField]
        private Color playerColor = Color.white;

        [SerializeField]
        private Color topRankColor = Color.white;

        [SerializeField]
        private Color topRankPlayerColor = Color.white;

        [SerializeField]
        private List<Image> colorableIcons = new List<Image>();

        [SerializeField]
        private List<TextMeshProUGUI> colorableTexts = new List<TextMeshProUGUI>();

        public void Initialize()
        {
            foreach (var icon in colorableIcons)
            {
                icon.color = defaultColor;
            }

            foreach (var text in colorableTexts)
            {
                text.color = defaultColor;
            }
        }

        public void Set(int rank, string[] playerNames, int score, long durationSeconds, bool isLastEntryInUI, bool isPlayerEntry)
        {
            using(GenericPools.GetStringBuilder(out StringBuilder nameLabelText))
            {
                LocalizationHelper.SetIntVariable(rankLocEvent, "count", rank);

                // One name per line; Trim drops the line break AppendLine adds after the last
                // name. An empty array leaves the label empty.
                for (int i = 0; i < playerNames.Count(); i++)
                    nameLabelText.AppendLine(playerNames[i]);
                playerNameLabel.SetText(nameLabelText.ToString().Trim());

                LocalizationHelper.SetIntVariable(scoreLocEvent, "count", score);

                // Only the hours, minutes and seconds components are passed: 90061 seconds is 1
                // day, 1 h, 1 min, 1 s and sets hours 1, minutes 1, seconds 1.
                var timeSpan = System.TimeSpan.FromSeconds(durationSeconds);
                LocalizationHelper.SetIntVariable(timeLabel, "hours", timeSpan.Hours);
                LocalizationHelper.SetIntVariable(timeLabel, "minutes", timeSpan.Minutes);
                LocalizationHelper.SetIntVariable(timeLabel, "seconds", timeSpan.Seconds);

                bool result = false;
                bool finalResult = result || isLastEntryInUI;
                
                // With result false here, the separator below a row is hidden only on the last
                // entry.
                horizontalRule.gameObject.SetActive(!finalResult);

                foreach (var icon in colorableIcons)
                {
                    // With result false, a player's row takes playerColor and every other row
                    // defaultColor.
                    icon.color = isPlayerEntry ? (result ? topRankPlayerColor : playerColor) : (result ? topRankColor : defaultColor);
                }
                

                foreach (var text in colorableTexts)
                {
                    text.color = isPlayerEntry ? (result ? topRankPlayerColor : playerColor) : (result ? topRankColor : defaultColor);
                }

                gameObject.SetActive(true);
            }
        }
    }
}
