/*
 * Serialized tutorial flow made of state and transition lists plus a player record variable named
 * as the seen marker. Its only logic is finding a state by its name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares {
    [CreateAssetMenu(fileName = "TutorialStateMachineData", menuName = "Artemis/TutorialStateMachineData")]
    public class TutorialStateMachineData : BaseData {
        [SerializeField]
        private List<TutorialState> states = new List<TutorialState>();

        [SerializeField]
        private List<TutorialStateTransition> transitions = new List<TutorialStateTransition>();

        [SerializeField]
        private PlayerRecordVariableData seenPlayerRecord;

        public PlayerRecordVariableData SeenPlayerRecord {
            get { return seenPlayerRecord; }
        }

        public IReadOnlyList<TutorialState> States {
            get { return states; }
        }

        public IReadOnlyList<TutorialStateTransition> Transitions {
            get { return transitions; }
        }

        /// <summary>
        /// Scans states in list order and returns the first match, so a later state with the same
        /// name is never returned. When nothing matches, including on an empty list, result is null
        /// and the method returns false.
        /// </summary>
        public bool TryGetStateWithName(TutorialStateName stateName, out TutorialState result) {
            foreach (TutorialState state in states) {
                if (state.StateName == stateName) {
                    result = state;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }
}
