using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// The logbook's season tab: a bar of the season XP, which fills up with the XP the run won.
    /// </summary>
    public sealed class SeasonInnerAreaUI : MonoBehaviour
    {
        [SerializeField] private Image seasonXpFill;
        [SerializeField] private int seasonXpPerLevel = 1000;
        [SerializeField] private float fillSeconds = 1f;

        public bool ShouldAnimate(PlayerSeasonWrapper playerSeasonWrapper)
        {
            return playerSeasonWrapper.seasonXp > playerSeasonWrapper.seasonXpBeforeRun;
        }

        public void PrepareForAnimation(PlayerSeasonWrapper playerSeasonWrapper)
        {
            seasonXpFill.fillAmount = LevelFill(playerSeasonWrapper.seasonXpBeforeRun);
        }

        public void Animate(PlayerSeasonWrapper playerSeasonWrapper, Action onAnimationFinished)
        {
            StartCoroutine(AnimateFill(playerSeasonWrapper, onAnimationFinished));
        }

        private IEnumerator AnimateFill(PlayerSeasonWrapper playerSeasonWrapper, Action onAnimationFinished)
        {
            yield return CoroutineHelper.WaitForSeconds(fillSeconds, t =>
            {
                float xp = playerSeasonWrapper.seasonXpBeforeRun + (playerSeasonWrapper.seasonXp - playerSeasonWrapper.seasonXpBeforeRun) * t;
                seasonXpFill.fillAmount = LevelFill((int)xp);
            });
            onAnimationFinished?.Invoke();
        }

        /// <summary>
        /// The part of the current level the XP fills.
        /// </summary>
        private float LevelFill(int xp)
        {
            return (float)(xp % seasonXpPerLevel) / seasonXpPerLevel;
        }
    }
}
