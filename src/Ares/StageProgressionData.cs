/*
 * Defines stage progression data in three parts. A stage definition holds its GUID, localization
 * keys, world id, stage GUID, type, visibility and unlock conditions, completion records and
 * mutator settings. A mutator configuration holds fixed and random mutator lists with mutator
 * counts. Per-world data holds a name key and point positions. Definitions expose their GUID and
 * keys through IGuid, INameable and IDescribeable, while the condition and record lists are handed
 * out as mutable lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [System.Serializable]
    public sealed class StageProgressionDefinition : IGuid, INameable, IDescribeable
    {
        public string Guid
        {
            get { return guid; }
        }
        
        public string NameKey
        {
            get { return displayName; }
        }

        public string DescriptionKey
        {
            get { return description; }
        }

        public string WorldId
        {
            get { return worldId;}
        }

        public string Stage
        {
            get { return stage;}
        }
        
        public StageType StageType
        {
            get { return stageType; }
        }
        
        /// <summary>
        /// The stage counts as unlocked from the start exactly when it has no unlock conditions.
        /// Adding one through UnlockConditions turns this to false.
        /// </summary>
        public bool StartsUnlocked
        {
            get
            {
                return unlockConditions.Count == 0;
            }
        }

        /// <summary>
        /// These three properties return the backing lists themselves, so changes made through them
        /// alter the definition directly.
        /// </summary>
        public List<PlayerRecordCondition> VisibilityConditions => visibilityConditions;
        
        public List<PlayerRecordCondition> UnlockConditions => unlockConditions;
        
        public List<PlayerRecordVariableData> CompletionUpdates => completionRecords;

        public StageMutatorConfiguration StageMutatorConfiguration => stageMutatorConfiguration;

        /// <summary>
        /// Replaces the GUID with a fresh one from GuidProvider.Asset. Anything that still holds
        /// the old GUID will no longer match this definition.
        /// </summary>
        public void RegenerateGuid()
        {
            this.guid = Ares.GuidProvider.Asset.CreateGuid(false);
        }
        
        /// <summary>
        /// Starts empty, so a definition has no GUID until serialized data supplies one or
        /// RegenerateGuid assigns one.
        /// </summary>
        [SerializeField, ReadOnly]
        private string guid = string.Empty;
        
        [SerializeField, Localize(false)]
        private string displayName = string.Empty;

        [SerializeField, Description, Localize(false)]
        private string description = string.Empty;

        /// <summary>
        /// FormerlySerializedAs lets values serialized under the name world load into this field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("world")]
        private string worldId = string.Empty;
        
        /// <summary>
        /// Holds a GUID string that points to a WorldGen.Stage asset, not a direct object
        /// reference.
        /// </summary>
        [SerializeField, ScriptableObjectToGuid("Stage", typeof(WorldGen.Stage))]
        private string stage = string.Empty;
        
        [SerializeField]
        private StageType stageType = StageType.Level;

        [SerializeField]
        private List<PlayerRecordCondition> visibilityConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordCondition> unlockConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordVariableData> completionRecords = new List<PlayerRecordVariableData>();
        
        /// <summary>
        /// Created at field initialization, so StageMutatorConfiguration is non-null even on a
        /// definition built in code.
        /// </summary>
        [SerializeField]
        private StageMutatorConfiguration stageMutatorConfiguration = new StageMutatorConfiguration();
    }

    [System.Serializable]
    public sealed class StageMutatorConfiguration
    {
        [SerializeField]
        private StageMutatorListData fixedMutatorList;
        public StageMutatorListData FixedMutatorList => fixedMutatorList;

        [SerializeField]
        private StageMutatorListData randomMutatorList;
        public StageMutatorListData RandomMutatorList => randomMutatorList;

        /// <summary>
        /// The good, bad and good-or-bad counts all default to 0 and are stored independently.
        /// Nothing here relates them to the sizes of the mutator lists.
        /// </summary>
        [SerializeField]
        private int numGoodMutators;
        public int NumGoodMutators => numGoodMutators;

        [SerializeField]
        private int numBadMutators;
        public int NumBadMutators => numBadMutators;

        [SerializeField]
        private int numGoodOrBadMutators;
        public int NumGoodOrBadMutators => numGoodOrBadMutators;

        [SerializeField]
        private int targetDifficultyMultiplier;
        public int TargetDifficultyMultiplier => targetDifficultyMultiplier;
    }
    
    [System.Serializable]
    public sealed class StageProgressionWorldData : INameable
    {
        [SerializeField]
        private string worldId = string.Empty;
        
        public string WorldId
        {
            get { return worldId;}
        }

        [SerializeField, Localize(false)]
        private string worldName = string.Empty;
        
        public string NameKey
        {
            get { return worldName;}
        }

        /// <summary>
        /// Starts as an empty list and is exposed read-only through PoiPositions.
        /// </summary>
        [SerializeField]
        private List<Vector2> poiPositions = new List<Vector2>();
        
        public IReadOnlyList<Vector2> PoiPositions
        {
            get { return poiPositions; }
        }
    }
}
