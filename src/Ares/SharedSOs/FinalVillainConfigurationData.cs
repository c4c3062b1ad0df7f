/*
 * Holds designer-edited settings for the final villain and an optional challenge fight, as an
 * asset created from the editor's asset menu. Serialized fields are exposed only through read-only
 * getters, and nothing here checks or combines the values.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName = "FinalVillainConfigurationData", menuName = "Artemis/FinalVillainCofigurationData")]
    public class FinalVillainConfigurationData : BaseData
    {
        /// <summary>
        /// The getters return these same list instances typed as IReadOnlyList. Callers see later
        /// edits to the asset but cannot add or remove entries through them.
        /// </summary>
        [SerializeField] private List<PlayerRecordCondition> conditionsToFaceFinalVillain = new List<PlayerRecordCondition>();
        [SerializeField] private List<PlayerRecordCondition> conditionsForChallengeFightToBecomeAvailable = new List<PlayerRecordCondition>();
        [SerializeField] private int minCombatEncountersUntilChallengeFightAllowed;
        [SerializeField] private int maxCombatEncountersUntilChallengeFightForced = 1;
        /// <summary>
        /// Built from a float with a default of 0.5. The getter converts it to a fixed-point Fix on
        /// every access.
        /// </summary>
        [SerializeField] private FixWrapper chanceToEncounterChallengeFight = new FixWrapper(0.5f);
        [Header("Gameplay Tag for Challenge Fight"), ConnectionDescriptorReference(ConnectionDescriptorType.GameplayTag)]
        [SerializeField] private string challengeFightConnectionDescriptor = string.Empty;
        [SerializeField, ConnectionDescriptorList(ConnectionDescriptorType.GameplayTag)] private List<string> validTagsToReplaceForChallengeFight = new List<string>();

        public IReadOnlyList<PlayerRecordCondition> ConditionsToFaceFinalVillain => conditionsToFaceFinalVillain;
        public IReadOnlyList<PlayerRecordCondition> ConditionsForChallengeFightToBecomeAvailable => conditionsForChallengeFightToBecomeAvailable;
        public int MinCombatEncountersUntilChallengeFightAllowed => minCombatEncountersUntilChallengeFightAllowed;
        public int MaxCombatEncountersUntilChallengeFightForced => maxCombatEncountersUntilChallengeFightForced;
        public FixedPointy.Fix ChanceToEncounterChallengeFight => chanceToEncounterChallengeFight.ToFix();
        public string ChallengeFightConnectionDescriptor => challengeFightConnectionDescriptor;
        public IReadOnlyList<string> ValidTagsToReplaceForChallengeFight => validTagsToReplaceForChallengeFight;
    }
}
