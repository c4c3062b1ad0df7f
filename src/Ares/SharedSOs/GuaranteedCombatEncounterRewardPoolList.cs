/*
 * Pairs a list of interactable rewards with the number of completed stage encounters at which they
 * are guaranteed; both are set in the inspector and exposed through properties, with the rewards
 * returned as the live list.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    [System.Serializable]
    public class GuaranteedCombatEncounterRewardPoolList
    {
        public List<InteractableData> GuaranteedRewards => this.rewards;
        public int NumRequiredCompletedStageEncounters => this.numRequiredCompletedStageEncounters;

        [Tooltip("These rewards will only be given to the player if they have completed exactly this many encounters in the current book/Stage (e.g. 2 if you want it to be rewarded for the 3rd combat")]
        [SerializeField]
        private int numRequiredCompletedStageEncounters;
        [SerializeField]
        private List<InteractableData> rewards = new List<InteractableData>();
    }
}
