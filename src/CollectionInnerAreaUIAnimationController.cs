using System;
using System.Collections;
using System.Collections.Generic;
using LansaLix.Ares;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Plays the reveal for gear mastered this run, page by page, and raises a callback when done.
    /// Only one run is tracked; starting again overwrites the stored coroutine handle.
    /// </summary>
    public class CollectionInnerAreaUIAnimationController :MonoBehaviour
    {
        [SerializeField] private float defaultDelayBetweenActions = 0.25f;
        [SerializeField] private float delayBeforeBeginning = 0.3f;
        [SerializeField] private float delayAfterFinishing = 1.0f;
        [SerializeField] private float delayBetweenPageChange = 2.0f;
        
        private Coroutine animationCoroutine;

        public bool IsAnimationInProgress { get; private set; }

        public void BeginAnimation(List<EquipmentData> vestigesMasteredThisRun,CollectionInnerAreaUI collectionInnerAreaUI,
            Action onAnimationFinished)
        {
            // The handle is kept so KillAnimation and OnDestroy can stop the sequence midway.
            animationCoroutine = StartCoroutine( BeginAnimationAsync(vestigesMasteredThisRun, collectionInnerAreaUI, onAnimationFinished));
        }

        public IEnumerator BeginAnimationAsync(List<EquipmentData> vestigesMasteredThisRun,CollectionInnerAreaUI collectionInnerAreaUI,
            Action onAnimationFinished)
        {
            IsAnimationInProgress = true;
            List<int> pagesToVisit = new List<int>();
            //Get list of pages that contains items that we should animated - without page filtering (inactive pages do count towards the full animation)
            collectionInnerAreaUI.GetPagesForVestigesWithoutFiltering(vestigesMasteredThisRun, pagesToVisit);
            List<CollectionItemUI> items = new List<CollectionItemUI>();
            //Collect and prepare first page's items before animating anything
            CollectAndPrepareItemsOnCurrentPageForAnimation(collectionInnerAreaUI, vestigesMasteredThisRun, items);
            
            // The first page's items were already made transparent above, so they don't flash
            // fully visible during this wait.
            yield return new WaitForSeconds(delayBeforeBeginning);
            
            //Iterate through all pages
            foreach (var pageToVisit in pagesToVisit) 
            {
                collectionInnerAreaUI.SetPage(pageToVisit);
                // SetPage may finish its setup over later frames; items are collected only once
                // the page reports ready, or they could come from the old page.
                while (!collectionInnerAreaUI.IsPageSetup())
                {
                    yield return null;
                }
                //Collect and prepare items of the current page before animating anything 
                CollectAndPrepareItemsOnCurrentPageForAnimation(collectionInnerAreaUI, vestigesMasteredThisRun, items);
                
                //Prepare all items first - make sure they are transparent.
                foreach (var item in items) 
                {
                    item.PrepareForAnimation();
                }
                
                //After all animation setup is complete start animating the items: 
                //every newly mastered item will play playable director's animation 
                foreach (var item in items)
                {
                    item.Animate();
                    yield return new WaitForSeconds(defaultDelayBetweenActions);
                }
                
                //Deliberately not a multiple of itemAnimationDelay and longer than usual delay,
                //so animation has a more natural and slower pace
                //If last page is reached, skip the delay
                if(pageToVisit != pagesToVisit[^1]) 
                {
                    yield return new WaitForSeconds(delayBetweenPageChange);
                }
            }
            //Wait a bit after animation finishes
            yield return new WaitForSeconds(delayAfterFinishing);
            
            // If the coroutine is stopped early, this flag stays true and the callback never
            // fires.
            IsAnimationInProgress = false;
            //Send off finished callback
            onAnimationFinished?.Invoke();
        }

        /// <summary>
        /// Clears and refills the shared list so one buffer is reused for every page.
        /// </summary>
        private void CollectAndPrepareItemsOnCurrentPageForAnimation(CollectionInnerAreaUI collectionInnerAreaUI,
            List<EquipmentData> vestigesMasteredThisRun, List<CollectionItemUI> items)
        {
            items.Clear();
            
            collectionInnerAreaUI.GetCollectionItemUIsRequiringAnimation(vestigesMasteredThisRun, items);
            
            //Make sure items are transparent from the get-go
            foreach (var item in items) 
            {
                item.PrepareForAnimation();
            }
        }

        /// <summary>
        /// Stopping clears IsAnimationInProgress but does not restore the items' alpha.
        /// </summary>
        public void KillAnimation()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
                IsAnimationInProgress = false;
            }
        }

        /// <summary>
        /// No need to play animation if on this run no vestiges were mastered
        /// </summary>
        public bool ShouldAnimate(List<EquipmentData> vestigesMasteredThisRun)
        {
            // Throws if the list is null; an empty list means no reveal.
            return vestigesMasteredThisRun.Count > 0;
        }

        private void OnDestroy()
        {
            KillAnimation();
        }
    }
}
