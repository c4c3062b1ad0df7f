/*
 * Configures a randomly spawned unit for combat encounters: a minimum and a maximum encounter
 * count, a cap on random spawns per segment, and the unit to spawn, marked AssertNotNull. This
 * class applies no spawn rule itself and only stores these counts.
 */
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares {

    public sealed class CombatEncounterRandomUnitSpawnData : BaseData {

        [UnityEngine.SerializeField]
        private int minCombatEncountersUntilAllowedToSpawn;

        [UnityEngine.SerializeField]
        private int maxRandomSpawnsPerSegment;

        [UnityEngine.SerializeField]
        private int maxCombatEncountersUntilForcedSpawn;

        [UnityEngine.SerializeField, AssertNotNull]
        private UnitData unitToSpawn;

        public int MinCombatEncountersUntilAllowedToSpawn => minCombatEncountersUntilAllowedToSpawn;

        public int MaxRandomSpawnsPerSegment => maxRandomSpawnsPerSegment;

        public int MaxCombatEncountersUntilForcedSpawn => maxCombatEncountersUntilForcedSpawn;

        public UnitData UnitToSpawn => unitToSpawn;

    }

}
