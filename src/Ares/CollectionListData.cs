/*
 * Holds two lists edited in the inspector, loot items and abilities, and exposes each one
 * read-only without copying it.
 */
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares {

    public sealed class CollectionListData : BaseData {

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<LootData> items = new ();

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<AbilityData> abilities = new();

        public System.Collections.Generic.IReadOnlyList<LootData> Items => items;
        public System.Collections.Generic.IReadOnlyList<AbilityData> Abilities => abilities;

    }

}
