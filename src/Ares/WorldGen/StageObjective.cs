/*
 * Stage objective data. A sub-objective pairs a description with a stage record variable and a
 * target count. An objective groups sub-objectives under a title, and an objective set lists
 * objectives by GUID. Sub-objectives feed their fields into a verification hash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.WorldGen
{
    [System.Serializable]
    public sealed class StageSubObjective : IVerifyHash
    {
        [SerializeField] string description = string.Empty;
        [SerializeField] private StageRecordCustomVariable stageRecordVariable;
        [SerializeField] private int count;

        public string Description => description;
        public StageRecordCustomVariable StageRecordVariable => stageRecordVariable;
        public int Count => count;

        /// <summary>
        /// Feeds description, the variable's integer value and count into the hash in that fixed
        /// order; changing the order or the fields changes every resulting hash.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(description);
            hash.Advance((int) stageRecordVariable);
            hash.Advance(count);
            return hash.hash;
        }
    }

    public sealed class StageObjective : BaseData
    {
        [SerializeField] private string title = string.Empty;
        [SerializeField] private List<StageSubObjective> subObjectives = new();
        public string Title => title;
        public List<StageSubObjective> SubObjectives => subObjectives;
    }

    public sealed class StageObjectiveSet : BaseData
    {
        /// <summary>
        /// Holds GUID strings of StageObjective assets, chosen in the editor through the attribute,
        /// rather than direct asset references.
        /// </summary>
        [ScriptableObjectToGuidList("Stage Objectives", typeof(StageObjective))] [SerializeField]
        private List<string> stageObjectives = new();

        public IReadOnlyList<string> StageObjectives => stageObjectives;
    }
}
