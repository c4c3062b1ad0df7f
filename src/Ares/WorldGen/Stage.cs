/*
 * Editor-authored asset describing one world-generation stage. It holds the chunks and chunk sets
 * used to build the stage, plus socket content, combat encounter pools, objectives, commands,
 * visuals, audio, mutators and several test flags. Most members expose a serialized field as is.
 * The plain List properties hand out the backing lists, so callers that modify them change the
 * asset's data. The encounter queries hold the only logic: they filter the nested encounter sets
 * by tier, layer and rank, lazily, as the caller enumerates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares.WorldGen
{
    [CreateAssetMenu(menuName = "Artemis/WorldEd/Stage")]
    public sealed class Stage : BaseData, INameable, IDescribeable
    {
        [Localize]
        [SerializeField]
        string stageName = string.Empty;

        public string NameKey => stageName;

        [Localize, Description]
        [SerializeField]
        string description = string.Empty;

        public string DescriptionKey => description;

        [SerializeField]
        Chunk _lightingChunk;

        public Chunk LightingChunk => _lightingChunk;

        [SerializeField]
        Chunk _bridgeEWChunk;
        
        public Chunk BridgeEWChunk => _bridgeEWChunk;

        [SerializeField]
        Chunk _bridgeNSChunk;

        public Chunk BridgeNSChunk => _bridgeNSChunk;

        [SerializeField]
        private List<ChunkSet> _chunkSets = new List<ChunkSet>();

        /// <summary>
        /// Returns the serialized list itself, not a copy; additions or removals change the asset.
        /// </summary>
        public List<ChunkSet> ChunkSets => _chunkSets;

        [SerializeField]
        ChunkSet _spawnChunkSet;

        public ChunkSet SpawnChunkSet => _spawnChunkSet;
        
        [SerializeField]
        ChunkSet _endChunkSet;

        public ChunkSet EndChunkSet => _endChunkSet;
        
        [SerializeField]
        Chunk _postBossChunk;

        public Chunk PostBossChunk => _postBossChunk;   

        [SerializeField]
        private List<SocketContentSet> _socketContentSets = new List<SocketContentSet>();

        public List<SocketContentSet> SocketContentSets => _socketContentSets;

        [SerializeField]
        private List<CombatEncounterSet> _combatEncounterSets = new List<CombatEncounterSet>();

        /// <summary>
        /// Same filtering as the weighted variant, with the weights dropped; results are produced
        /// lazily, one per enumeration step.
        /// </summary>
        public IEnumerable<CombatEncounter> GetCombatEncountersMatchingTierAndLayerAndRank(int tier, int layer,
            int rank)
        {
            foreach (CombatEncounterWithWeight combatEncounterWithWeight in GetCombatEncountersWithWeightMatchingTierAndLayerAndRank(tier, layer, rank))
            {
                yield return combatEncounterWithWeight.CombatEncounter;
            }
        }

        /// <summary>
        /// Walks every encounter set, then each list in it, then each weighted encounter, yielding
        /// matches in that order; an encounter present in several matching lists is yielded once
        /// per list.
        /// </summary>
        public IEnumerable<CombatEncounterWithWeight> GetCombatEncountersWithWeightMatchingTierAndLayerAndRank(int tier, int layer, int rank)
        {
            foreach (CombatEncounterSet combatEncounterSet in _combatEncounterSets)
            {
                foreach (CombatEncounterList combatEncounterList in combatEncounterSet.CombatEncounterLists)
                {
                    // A list tier of -1 matches every tier; any other value must equal the
                    // requested tier exactly.
                    if (combatEncounterList.Tier != -1 && combatEncounterList.Tier != tier)
                    {
                        continue;
                    }

                    // Both layer bounds are inclusive: a list with bounds 2 and 4 accepts layers
                    // 2, 3 and 4 and skips layer 5.
                    if (combatEncounterList.MinLayerInclusive > layer || combatEncounterList.MaxLayerInclusive < layer)
                    {
                        continue;
                    }

                    foreach (CombatEncounterWithWeight combatEncounterWithWeight in combatEncounterList
                                 .CombatEncounters)
                    {
                        // Rank bounds are checked only for entries with FilterByRank set; other
                        // entries pass whatever the rank.
                        if (combatEncounterWithWeight.FilterByRank && (combatEncounterWithWeight.MinRankInclusive > rank ||
                            combatEncounterWithWeight.MaxRankInclusive < rank))
                        {
                            continue;
                        }

                        yield return combatEncounterWithWeight;
                    }
                }
            }
        }

        public List<CombatEncounterSet> CombatEncounterSets => _combatEncounterSets;

        [SerializeField]
        StageObjectiveSet _objectiveSet;
        
        public StageObjectiveSet ObjectiveSet => _objectiveSet;
        
        [SerializeField]
        InteractableData _interactableToSpawnOnVictory;

        public InteractableData InteractableToSpawnOnVictory => _interactableToSpawnOnVictory;

        [SerializeField]
        StageCommandSet _stageCommandSet;

        public StageCommandSet StageCommandSet => _stageCommandSet;

        [SerializeField]
        StageVisualProgressionData _visualProgressionData;

        public StageVisualProgressionData VisualProgressionData => _visualProgressionData;

        [SerializeField]
        BiomeType _biomeType;
        
        public BiomeType BiomeType => _biomeType;

        [SerializeField]
        bool _isVillainStage;
        
        public bool IsVillainStage => _isVillainStage;

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the field name _isDebugStage load their
        /// value into this field.
        /// </summary>
        [FormerlySerializedAs("_isDebugStage")] [SerializeField]
        bool _isArtEvaluationStage;

        public bool IsArtEvaluationStage => _isArtEvaluationStage;

        [SerializeField] 
        private SocketContent _debugSocketContent;
        public SocketContent DebugSocketContent => _debugSocketContent;

        [SerializeField]
        bool _isExemptFromUnitTests;

        public bool IsExemptFromUnitTests => _isExemptFromUnitTests;

        [SerializeField]
        bool _disableChallengeTypeMatchingForTesting;

        public bool DisableChallengeTypeMatchingForTesting => _disableChallengeTypeMatchingForTesting;

        [SerializeField]
        AssetReferenceSprite _assetAddressBgArt;

        /// <summary>
        /// Gives the Addressables runtime key when it is a string, and an empty string when no
        /// reference is assigned or the key is not a string.
        /// </summary>
        public string AssetAddressBgArt => _assetAddressBgArt?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        AssetReferenceSprite _assetAddressBgArtLoss;

        /// <summary>
        /// Same key resolution as the background art address.
        /// </summary>
        public string AssetAddressBgArtLoss => _assetAddressBgArtLoss?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        private List<PlayerRecordVariableData> _playerRecordUpdatesOnEntry = new List<PlayerRecordVariableData>();
        /// <summary>
        /// Read-only view over the asset's own list; the underlying list is not copied by this
        /// property.
        /// </summary>
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordUpdatesOnEntry => _playerRecordUpdatesOnEntry;

        [SerializeField]
        private List<PlayerRecordVariableData> _playerRecordsToResetOnEntry = new List<PlayerRecordVariableData>();
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToResetOnEntry => _playerRecordsToResetOnEntry;

        [SerializeField]
        AssetReferenceSprite _assetAddressBanner;

        /// <summary>
        /// Same key resolution as the background art address.
        /// </summary>
        public string AssetAddressBanner => _assetAddressBanner?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        StageAudioData _stageAudioData;
        
        public StageAudioData StageAudioData => _stageAudioData;

        [SerializeField]
        StageMutatorListData _stageSpecificMutators;

        public StageMutatorListData StageSpecificMutators => _stageSpecificMutators;

        public override string ToString()
        {
            // Combines the stage name key with the asset GUID from the base data, so two stages
            // with the same name still print differently.
            return $"Stage:{stageName}-{Guid}";
        }
    }
}
