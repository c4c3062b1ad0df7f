/*
 * Holds three serialized lists of player record conditions, grouped by name into an all-true set,
 * a one-true set and an all-false set. No evaluation happens here. Each list starts empty rather
 * than null and is exposed as an IReadOnlyList, so callers can enumerate the conditions but cannot
 * add to them through this type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public class CompositePlayerRecordData
    {
        [SerializeField]
        private List<PlayerRecordCondition> playerRecordConditionsWhichMustAllBeTrue = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> PlayerRecordConditionsWhichMustAllBeTrue
        {
            get {return playerRecordConditionsWhichMustAllBeTrue;}
        }

        [SerializeField]
        private List<PlayerRecordCondition> playerRecordConditionsWhereOneMustBeTrue = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> PlayerRecordConditionsWhereOneMustBeTrue
        {
            get {return playerRecordConditionsWhereOneMustBeTrue;}
        }

        [SerializeField]
        private List<PlayerRecordCondition> playerRecordConditionsWhereAllMustBeFalse = new List<PlayerRecordCondition>();
        public IReadOnlyList<PlayerRecordCondition> PlayerRecordConditionsWhereAllMustBeFalse
        {
            get { return playerRecordConditionsWhereAllMustBeFalse; }
        }
    }
}
