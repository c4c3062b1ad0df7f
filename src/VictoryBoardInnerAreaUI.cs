/*
 * Reveals the board's completed-quest markers one at a time on a coroutine. A caller hides all
 * markers with PrepareForAnimation, then calls Animate, whose callback runs after the last
 * reveal's delay. ShouldAnimate looks only at whether markers exist, not at the run's completions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The logbook's victory board: its quest entries, of which those the run completed are
    /// revealed one after another.
    /// </summary>
    public sealed class VictoryBoardInnerAreaUI : MonoBehaviour
    {
        [SerializeField] private List<GameObject> completedQuestMarkers = new List<GameObject>();
        [SerializeField] private float delayBetweenMarkers = 0.25f;

        public bool ShouldAnimate()
        {
            return completedQuestMarkers.Count > 0;
        }

        public void PrepareForAnimation()
        {
            foreach (GameObject marker in completedQuestMarkers)
            {
                marker.SetActive(false);
            }
        }

        public void Animate(PlayerQuestsWrapper playerQuestsWrapper, Action onAnimationFinished)
        {
            StartCoroutine(RevealMarkers(playerQuestsWrapper, onAnimationFinished));
        }

        private IEnumerator RevealMarkers(PlayerQuestsWrapper playerQuestsWrapper, Action onAnimationFinished)
        {
            // Stops at whichever runs out first: with 5 markers, 2 completions and the 0.25
            // default, markers 0 and 1 show at 0 and 0.25 seconds and the callback runs at 0.5.
            for (int i = 0; i < completedQuestMarkers.Count && i < playerQuestsWrapper.numQuestsCompletedThisRun; i++)
            {
                completedQuestMarkers[i].SetActive(true);
                yield return new WaitForSeconds(delayBetweenMarkers);
            }
            onAnimationFinished?.Invoke();
        }
    }
}
