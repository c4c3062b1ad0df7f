using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// A unit's level beside the icon of its ranked tier.
    /// </summary>
    public sealed class UnitLevelRankDisplayUI : MonoBehaviour
    {
        [SerializeField] private DifficultyTierVisualData difficultyTierVisualData;
        [SerializeField] private LocalizeStringEvent levelLocEvent;
        [SerializeField] private Image rankIcon;

        /// <summary>
        /// A tier with no visual entry keeps the icon shown before.
        /// </summary>
        public void Set(int level, string difficultyTierGuid)
        {
            levelLocEvent.SetIntVariable("level", level);
            if (difficultyTierVisualData.TryGetEntryForDifficultyTier(difficultyTierGuid, out DifficultyTierVisualEntry entry))
            {
                rankIcon.sprite = entry.hudRankSprite;
            }
        }
    }
}
