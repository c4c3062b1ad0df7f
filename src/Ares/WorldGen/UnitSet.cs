/*
 * Asset wrapping a serialized list of unit data assets; the property returns that list itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.WorldGen
{
    [CreateAssetMenu(menuName = "Artemis/WorldEd/Unit Set")]
    public class UnitSet : BaseData
    {
        [SerializeField]
        private List<UnitData> units;
        public List<UnitData> Units => units;
    }
}
