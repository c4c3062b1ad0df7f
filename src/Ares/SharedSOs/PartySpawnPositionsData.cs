/*
 * Maps a party size of one to four onto spawn position offsets for each unit, using fixed point
 * vectors. TryGetPartyUnitSpawnPositionOffset checks the size, the unit index and the configured
 * data in turn, and only then reads an offset. Every failure reports an assertion and returns
 * false with a zero offset.
 */
using FixedPointy;
using LansaLix.SharedDataLoader;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName = "PartySpawnPositionsData", menuName = "Artemis/PartySpawnPositionsData")]
    public sealed class PartySpawnPositionsData : ScriptableObject
    {
        /// <summary>
        /// Entry i holds the offsets for a party of i + 1: one unit at the origin, two at minus and
        /// plus UnitX, three with one at UnitY and two mirrored below it, four at the corners of a
        /// square; values saved in the asset replace these defaults.
        /// </summary>
        [SerializeField]
        private List<GenericSerializedListData<FixVec2>> partyCountToSpawnPositionOffsetsMap = new()
        {
            new(new(){ FixVec2.Zero}),
            new(new(){ -FixVec2.UnitX, FixVec2.UnitX}),
            new(new(){ FixVec2.UnitY, (-FixVec2.UnitX * FixMath.Cos(30)) + (-FixVec2.UnitY * FixMath.Sin(30)),
                (FixVec2.UnitX * FixMath.Cos(30)) + (-FixVec2.UnitY * FixMath.Sin(30)) }),
            new(new(){ -FixVec2.UnitX + FixVec2.UnitY, FixVec2.UnitX + FixVec2.UnitY, -FixVec2.UnitX + -FixVec2.UnitY, FixVec2.UnitX + -FixVec2.UnitY})
        };
        
        public bool TryGetPartyUnitSpawnPositionOffset(int partySize, int unitPartyIndex, out FixVec2 value)
        {
            value = FixVec2.Zero;
            if (partySize < 1 || partySize > 4)
            {
                Log.Assert(LogGroups.Gameplay, false, $"Expected partySize to be valid");
                return false;
            }
            
            if (unitPartyIndex < 0 || unitPartyIndex >= partySize)
            {
                Log.Assert(LogGroups.Gameplay, false, $"Expected unitPartyIndex to be valid");
                return false;
            }
            
            if (partyCountToSpawnPositionOffsetsMap.Count < 4 || partyCountToSpawnPositionOffsetsMap[partySize - 1].Count <= unitPartyIndex)
            {
                Log.Assert(LogGroups.GameData, false, $"Expected partyCountToSpawnPositionOffsetMap to be correctly configured. Game data is broken");
                return false;
            }

            // For example partySize 3 with unitPartyIndex 2 reads entry 2, item 2, the lower
            // offset on the plus UnitX side.
            value = partyCountToSpawnPositionOffsetsMap[partySize - 1][unitPartyIndex];
            return true;
        }
        
    }
}
