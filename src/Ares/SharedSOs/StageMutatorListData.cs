/*
 * Serialized asset holding an ordered list of stage mutator assets, exposed as the live, mutable
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class StageMutatorListData : BaseData
    {
        [SerializeField] private List<StageMutatorData> stageMutators = new List<StageMutatorData>();

        public List<StageMutatorData> StageMutators => stageMutators;
    }
}
