/*
 * Holds tuning for reaching the final villain and a separate challenge fight: two condition lists,
 * a pair of combat encounter counts with an encounter chance, and gameplay tag strings for the
 * challenge fight. Every value is read through a read-only property, and the chance is kept as a
 * FixWrapper that is converted to Fix on each read.
 */
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    [CreateAssetMenu(fileName = "FinalVillainConfigurationData", menuName = "Artemis/FinalVillainCofigurationData")]
    public class FinalVillainConfigurationData : BaseData
    {
        [SerializeField]
        private List<PlayerRecordCondition> conditionsToFaceFinalVillain = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> ConditionsToFaceFinalVillain => conditionsToFaceFinalVillain;

        [SerializeField]
        private List<PlayerRecordCondition> conditionsForChallengeFightToBecomeAvailable = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> ConditionsForChallengeFightToBecomeAvailable => conditionsForChallengeFightToBecomeAvailable;

        /// <summary>
        /// The minimum and maximum are plain integers defaulting to 0 and 1, with no check that the
        /// minimum stays at or below the maximum.
        /// </summary>
        [SerializeField]
        private int minCombatEncountersUntilChallengeFightAllowed = 0;

        [SerializeField]
        private int maxCombatEncountersUntilChallengeFightForced = 1;
        /// <summary>
        /// Built from 0.5f; ChanceToEncounterChallengeFight converts it to Fix on every read.
        /// </summary>
        [SerializeField]
        private FixWrapper chanceToEncounterChallengeFight = new FixWrapper(0.5f);

        /// <summary>
        /// Both tag fields are chosen through connection-descriptor attributes set to gameplay
        /// tags, and both start empty.
        /// </summary>
        [SerializeField, Header("Gameplay Tag for Challenge Fight"), ConnectionDescriptorReference(ConnectionDescriptorType.GameplayTag)]
        private string challengeFightConnectionDescriptor = string.Empty;
        [SerializeField, ConnectionDescriptorList(ConnectionDescriptorType.GameplayTag)]
        private List<string> validTagsToReplaceForChallengeFight = new List<string>();

        public int MinCombatEncountersUntilChallengeFightAllowed => minCombatEncountersUntilChallengeFightAllowed;
        public int MaxCombatEncountersUntilChallengeFightForced => maxCombatEncountersUntilChallengeFightForced;
        public Fix ChanceToEncounterChallengeFight => chanceToEncounterChallengeFight.ToFix();

        public string ChallengeFightConnectionDescriptor => challengeFightConnectionDescriptor;
        public IReadOnlyList<string> ValidTagsToReplaceForChallengeFight => validTagsToReplaceForChallengeFight;
    }
}
