/*
 * Serializable building blocks for stage mutators. An element groups a status effect, equipment, a
 * team, an enemy scaling filter, interactable swaps and unit swaps. A unit swap pairs one enemy id
 * to replace with a list of replacement enemy ids and counts. An interactable swap pairs an
 * original interactable with its substitute. Enemies are referenced by GUID strings, while
 * interactables are object references. Each swap kind exposes IsValid, which checks that its
 * required references are filled in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
	[System.Serializable]
    public class StageMutatorDataElement
    {
        [SerializeField]
        private StatusEffectData statusEffectData;
        public StatusEffectData StatusEffectData
        {
            get { return statusEffectData; }
        }

        [SerializeField]
        private List<EquipmentData> equipmentData = new List<EquipmentData>();
        
        public IReadOnlyList<EquipmentData> EquipmentData
        {
            get { return equipmentData; }
        }
        
        [SerializeField]
        private Team team = Team.Enemy;
        
        public Team Team
        {
            get { return team; }
        }

        [SerializeField]
        private StageMutatorEnemyScalingModelFilter enemyScalingFilter = StageMutatorEnemyScalingModelFilter.Everything;

        public StageMutatorEnemyScalingModelFilter EnemyScalingFilter => enemyScalingFilter;

        [SerializeField]
        private List<StageMutatorInteractableSwapData> interactableSwapData = new List<StageMutatorInteractableSwapData>();

        public IReadOnlyList<StageMutatorInteractableSwapData> InteractableSwapData => interactableSwapData;

        [SerializeField]
        private List<StageMutatorUnitSwapDataPair> unitSwapData = new List<StageMutatorUnitSwapDataPair>();

        public IReadOnlyList<StageMutatorUnitSwapDataPair> UnitSwapData => unitSwapData;
    }

    [System.Serializable]
    public class StageMutatorUnitSwapDataPair
    {
        [SerializeField, ScriptableObjectToGuid("Enemy To Replace", typeof(UnitData)), AssertNotNull]
        private string enemyToReplaceDataId;

        /// <summary>
        /// Valid only when the enemy to replace is set and every replacement has a non-empty id. An
        /// empty replacement list still passes, so a pair with no replacements counts as valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool result = !string.IsNullOrEmpty(enemyToReplaceDataId);

                if (result)
                {
                    // Stops at the first replacement whose id is null or empty.
                    foreach (StageMutatorUnitSwapData data in replacementEnemies)
                    {
                        if (string.IsNullOrEmpty(data.ReplacementEnemyDataId))
                        {
                            result = false;
                            break;
                        }
                    }
                }

                return result;
            }
        }

        public string EnemyToReplaceDataId
        {
            get { return enemyToReplaceDataId; }
        }

        [SerializeField, AssertNotNull]
        private List<StageMutatorUnitSwapData> replacementEnemies = new List<StageMutatorUnitSwapData>();

        public IReadOnlyList<StageMutatorUnitSwapData> ReplacementEnemies
        {
            get { return replacementEnemies; }
        }
    }

    [System.Serializable]
    public class StageMutatorUnitSwapData
    {
        /// <summary>
        /// Starts empty rather than null, and IsValid on the pair treats empty and null the same
        /// way.
        /// </summary>
        [SerializeField, ScriptableObjectToGuid("Replacement Enemy", typeof(UnitData)), AssertNotNull]
        private string replacementEnemyDataId = string.Empty;

        public string ReplacementEnemyDataId
        {
            get { return replacementEnemyDataId; }
        }

        /// <summary>
        /// IsValid does not check this count, so any int value, zero included, passes validation.
        /// </summary>
        [SerializeField]
        private int enemyCount;

        public int EnemyCount => enemyCount;
    }
    
    [System.Serializable]
    public class StageMutatorInteractableSwapData
    {
        [SerializeField]
        private InteractableData originalInteractableData;

        [SerializeField]
        private InteractableData swappedInteractableData;
        
        /// <summary>
        /// Both the original and the swapped interactable must be assigned; either one missing
        /// makes the swap invalid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return originalInteractableData != null && swappedInteractableData != null;
            }
        }

        public InteractableData OriginalInteractableData
        {
            get { return originalInteractableData; }
        }

        public InteractableData SwappedInteractableData
        {
            get { return swappedInteractableData; }
        }
    }
}
