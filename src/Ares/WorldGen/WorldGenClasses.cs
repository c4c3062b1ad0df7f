/*
 * Authored world-generation data that Unity serializes: chunk and encounter assets, plus sets that
 * group encounter entries into lists keyed by a tier and an inclusive layer range. Fields are
 * private serialized values that code reads only through getters and read-only list views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.WorldGen
{
    public enum ChunkType
    {
        Basic,
        Bridge,
    }

    /// <summary>
    /// Chunk and CombatEncounter both derive from BaseData; the chunk adds only its type, Basic or
    /// Bridge.
    /// </summary>
    public sealed class Chunk : BaseData
    {
        public ChunkType chunkType;
    }

    public sealed class CombatEncounter : BaseData
    {
    }

    [Serializable]
    public sealed class ChunkSet
    {
    }


    [Serializable]
    public sealed class CombatEncounterSet
    {
        /// <summary>
        /// Starts as an empty list, so a newly created set reads as zero lists rather than null.
        /// </summary>
        [SerializeField] private List<CombatEncounterList> combatEncounterLists = new List<CombatEncounterList>();

        public IReadOnlyList<CombatEncounterList> CombatEncounterLists => combatEncounterLists;
    }

    /// <summary>
    /// Encounters for a tier (-1 for any) and an inclusive range of layers.
    /// </summary>
    [Serializable]
    public sealed class CombatEncounterList
    {
        /// <summary>
        /// Stored as a plain int cast from the enum, so the inspector edits a number; new lists
        /// start at the any-tier value.
        /// </summary>
        [SerializeField] private int tier = (int)EncounterTierLimit.Any;
        [SerializeField] private int minLayerInclusive;
        [SerializeField] private int maxLayerInclusive;
        [SerializeField] private List<CombatEncounterWithWeight> combatEncounters = new List<CombatEncounterWithWeight>();

        public int Tier => tier;
        public int MinLayerInclusive => minLayerInclusive;
        public int MaxLayerInclusive => maxLayerInclusive;
        public IReadOnlyList<CombatEncounterWithWeight> CombatEncounters => combatEncounters;
    }

    [Serializable]
    public sealed class CombatEncounterWithWeight
    {
        [SerializeField] private CombatEncounter combatEncounter;
        /// <summary>
        /// Flag paired with the rank bounds below, both of which are inclusive.
        /// </summary>
        [SerializeField] private bool filterByRank;
        [SerializeField] private int minRankInclusive;
        [SerializeField] private int maxRankInclusive;

        public CombatEncounter CombatEncounter => combatEncounter;
        public bool FilterByRank => filterByRank;
        public int MinRankInclusive => minRankInclusive;
        public int MaxRankInclusive => maxRankInclusive;
    }

    [Serializable]
    public sealed class SocketContent
    {
    }

    [Serializable]
    public sealed class SocketContentSet
    {
    }
}
