/*
 * Plays the end-of-run logbook animations as one coroutine. It may first prepare the collection
 * area, then runs the victory board, season and collection steps in that fixed order. Each step
 * switches the tab, animates, and waits for its completion callback or a timeout before the next
 * one starts. Daily challenges then end on the leaderboard tab. IsAnimationInProgress is set at
 * the start and cleared either at the end of the sequence or by KillAnimation, which also runs on
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.ReplaySystem;
using UnityTime = LansaLix.ReplaySystem.UnityTime;
using UnityEngine;


namespace LansaLix
{
    public sealed class LogbookScreenAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Handle of the running sequence, kept so KillAnimation can stop it; null when none was
        /// started or after it was stopped.
        /// </summary>
        Coroutine animationCoroutine;
        /// <summary>
        /// Longest wait in seconds for one step's completion callback; once it passes, the sequence
        /// moves on without stopping that step's animation.
        /// </summary>
        const float animationTimeout = 10f;

        public bool IsAnimationInProgress { get; private set; }

        public void PlayEndRunSequence(bool isDailyChallenge, PlayerSeasonWrapper playerSeasonWrapper, PlayerQuestsWrapper playerQuestsWrapper, List<EquipmentData> vestigesMastered, LogbookScreenVisual logbookScreenVisual,
            SeasonInnerAreaUI seasonInnerAreaUI, VictoryBoardInnerAreaUI victoryBoardInnerAreaUI, CollectionInnerAreaUI collectionInnerAreaUI)
        {
            animationCoroutine = StartCoroutine(PlayEndRunSequenceAsync(isDailyChallenge, playerSeasonWrapper, playerQuestsWrapper, vestigesMastered, logbookScreenVisual, seasonInnerAreaUI, victoryBoardInnerAreaUI, collectionInnerAreaUI));
        }

        IEnumerator PlayEndRunSequenceAsync(bool isDailyChallenge, PlayerSeasonWrapper playerSeasonWrapper, PlayerQuestsWrapper playerQuestsWrapper, List<EquipmentData> vestigesMastered,
            LogbookScreenVisual logbookScreenVisual, SeasonInnerAreaUI seasonInnerAreaUI, VictoryBoardInnerAreaUI victoryBoardInnerAreaUI, CollectionInnerAreaUI collectionInnerAreaUI)
        {
            IsAnimationInProgress = true;

            // The collection area is prepared before the victory board and season steps run, and
            // ShouldAnimate is checked again before its own step.
            if (collectionInnerAreaUI.ShouldAnimate(vestigesMastered))
            {
                collectionInnerAreaUI.PrepareForAnimation(vestigesMastered);
            }

            if (victoryBoardInnerAreaUI.ShouldAnimate())
            {
                bool isVictoryBoardAnimationFinished = false;
                float startTime = UnityTime.Time.time;

                logbookScreenVisual.SetNextTab(LogbookScreenVisual.Tab.VictoryBoard);
                victoryBoardInnerAreaUI.PrepareForAnimation();
                victoryBoardInnerAreaUI.Animate(playerQuestsWrapper, () => { isVictoryBoardAnimationFinished = true; });

                // Waits one frame at a time until the callback sets the flag or the timeout
                // passes; with startTime 3.0 the loop exits at time 13.0 at the latest. Time is
                // read through the replay system's UnityTime.
                while (!isVictoryBoardAnimationFinished && UnityTime.Time.time - startTime < animationTimeout)
                {
                    yield return null;
                }
            }

            if (seasonInnerAreaUI.ShouldAnimate(playerSeasonWrapper))
            {
                bool isSeasonAnimationFinished = false;
                float startTime = UnityTime.Time.time;

                logbookScreenVisual.SetNextTab(LogbookScreenVisual.Tab.Season);
                seasonInnerAreaUI.PrepareForAnimation(playerSeasonWrapper);
                seasonInnerAreaUI.Animate(playerSeasonWrapper, () => { isSeasonAnimationFinished = true; });

                while (!isSeasonAnimationFinished && UnityTime.Time.time - startTime < animationTimeout)
                {
                    yield return null;
                }
            }

            if (collectionInnerAreaUI.ShouldAnimate(vestigesMastered))
            {
                bool isCollectionAnimationFinished = false;
                float startTime = UnityTime.Time.time;

                logbookScreenVisual.SetNextTab(LogbookScreenVisual.Tab.Collection);
                collectionInnerAreaUI.Animate(vestigesMastered, () => { isCollectionAnimationFinished = true; });

                while (!isCollectionAnimationFinished && UnityTime.Time.time - startTime < animationTimeout)
                {
                    yield return null;
                }
            }

            // Runs after all animation steps; for daily challenges the leaderboard entries are
            // filled in before their tab is selected.
            if (isDailyChallenge)
            {
                logbookScreenVisual.InitializeLeaderboardEntries();
                logbookScreenVisual.SetNextTab(LogbookScreenVisual.Tab.Leaderboard);
            }

            // Reached only when the sequence runs to the end. KillAnimation clears this flag when
            // it stops the sequence early.
            IsAnimationInProgress = false;
        }

        public void KillAnimation()
        {
            // The null check makes repeated calls, including the one from OnDestroy, do nothing
            // after the first stop.
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
                IsAnimationInProgress = false;
            }
        }

        /// <summary>
        /// Stops the sequence and clears the flag when the component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            KillAnimation();
        }
    }
}
