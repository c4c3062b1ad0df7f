/*
 * Bundles the content used for one tier of stage generation: a stage command set, blight, loot
 * filter, encounter reward pool, reward configuration and random unit spawn data, status effects
 * with stacks for enemies, an interstitial stage, extra socket content sets and an optional
 * first-run mutator. Every member is a read-only getter, and the lists come out as read-only
 * views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LansaLix.Ares.WorldGen;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class StageGenerationDifficultyScalingData
    {
        /// <summary>
        /// A plain integer; nothing here checks its range or that tiers are unique across entries.
        /// </summary>
        [SerializeField] private int tier;
        [SerializeField, AssertNotNull]
        private Ares.WorldGen.StageCommandSet stageCommandSet;
        [SerializeField, AssertNotNull]
        private BlightData blightData;
        [SerializeField, AssertNotNull]
        private LootFilterData lootFilterData;
        [SerializeField, AssertNotNull]
        private CombatEncounterRewardPoolData encounterRewardPoolData;
        [SerializeField, AssertNotNull]
        private CombatEncounterRewardConfigurationData encounterRewardConfigurationData;
        [SerializeField, AssertNotNull]
        private CombatEncounterRandomUnitSpawnData encounterRandomUnitSpawnData;
        /// <summary>
        /// Both lists default to empty rather than null, so consumers can iterate them without a
        /// null check.
        /// </summary>
        [SerializeField] private List<StatusEffectStackPair> statusEffectsToApplyToEnemies = new List<StatusEffectStackPair>();
        [SerializeField, AssertNotNull]
        private Stage interstitialStage;
        [SerializeField] private List<SocketContentSet> additionalSocketContentSets = new List<SocketContentSet>();
        /// <summary>
        /// Lacks AssertNotNull, unlike most references here, so it may be left unassigned.
        /// </summary>
        [SerializeField] private StageMutatorData firstRunMutator;

        public int Tier => tier;
        public StageCommandSet StageCommandSet => stageCommandSet;
        public BlightData BlightData => blightData;
        public LootFilterData LootFilterData => lootFilterData;
        public CombatEncounterRewardPoolData EncounterRewardPoolData => encounterRewardPoolData;
        public CombatEncounterRewardConfigurationData EncounterRewardConfigurationData => encounterRewardConfigurationData;
        public CombatEncounterRandomUnitSpawnData EncounterRandomUnitSpawnData => encounterRandomUnitSpawnData;
        public Stage InterstitialStage => interstitialStage;
        public IReadOnlyList<StatusEffectStackPair> StatusEffectsToApplyToEnemies => statusEffectsToApplyToEnemies;
        public IReadOnlyList<SocketContentSet> AdditionalSocketContentSets => additionalSocketContentSets;
        public StageMutatorData FirstRunMutator => firstRunMutator;

        public StageGenerationDifficultyScalingData() {}
    }
}
