using System;
using System.Collections.Generic;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// The tier lookups of DifficultyHelper.
    /// </summary>
    public static partial class DifficultyHelper
    {
        public const string NeedlessDifficultyLevelData = "VWfNmM1H";

        /// <summary>
        /// Reads the player's ranked difficulty stat for this party size, then maps it to a tier
        /// index.
        /// </summary>
        private static int GetTierLevel(EntityHandle entityHandle, int numPlayersInRun, GlobalGameData globalGameData, UnitCombatDB.IReadonly unitCombatDbRo)
        {
            int difficultyLevel = unitCombatDbRo.GetFunctionalStat(entityHandle, StatDataGuids.GetRankedDifficultyStat(numPlayersInRun));
            return GetTierLevel(globalGameData, difficultyLevel);
        }

        public static float GetTierProgressPercent(EntityHandle entityHandle, UnitCombatDB.IReadonly unitCombatDbRo, GlobalGameData globalGameData)
        {
            return 1;
        }
        
        /// <summary>
        /// Returns the tier whose threshold is the highest one difficultyLevel reaches. A threshold
        /// must be strictly above the best so far to win. Index 0 is the fallback, so a level below
        /// every threshold, or an empty-threshold tie, yields tiers[0]. With thresholds [0, 100,
        /// 250], level 180 gives index 1 and level 250 gives index 2. An empty list throws.
        /// </summary>
        public static DifficultyTierData GetDifficultyTierData(GlobalGameData globalGameData, int difficultyLevel, out int foundCoarseLevel)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            int bestTierStartingThreshold = 0;
            foundCoarseLevel = 0;
            for (int i = 0; i < tiers.Count; i++)
            {
                
                DifficultyTierData tierData = tiers[i];
                if (difficultyLevel >= tierData.StartingThreshold &&
                    tierData.StartingThreshold > bestTierStartingThreshold)
                {
                    bestTierStartingThreshold = tierData.StartingThreshold;
                    foundCoarseLevel = i;
                }
            }

            return tiers[foundCoarseLevel];
        }

        /// <summary>
        /// Same selection as GetDifficultyTierData, but only the index is returned. With an empty
        /// list this returns 0 instead of throwing.
        /// </summary>
        public static int GetTierLevel(GlobalGameData globalGameData, int difficultyLevel)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            int bestTierStartingThreshold = 0;
            int foundCoarseLevel = 0;
            for (int i = 0; i < tiers.Count; i++)
            {
                DifficultyTierData tierData = tiers[i];
                if (difficultyLevel >= tierData.StartingThreshold &&
                    tierData.StartingThreshold > bestTierStartingThreshold)
                {
                    bestTierStartingThreshold = tierData.StartingThreshold;
                    foundCoarseLevel = i;
                }
            }

            return foundCoarseLevel;
        }
        
        /// <summary>
        /// Finds a tier by its Guid with a linear scan. tierLevel is -1 when no tier matches.
        /// </summary>
        public static bool TryGetTierLevelByGuid(GlobalGameData globalGameData, string difficultyLevelGuid, out int tierLevel)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            tierLevel = -1;
            for (int i = 0; i < tiers.Count; i++)
            {
                DifficultyTierData tierData = tiers[i];
                if (tierData.Guid == difficultyLevelGuid)
                {
                    tierLevel = i;
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Returns the highest tier in the party, and 0 when there are none. With an explicit
        /// member list, members with a unit in the world use their ranked stat. The rest use the
        /// rankedModeDifficultyLevel they carry. The party size used to pick the stat is
        /// partyMembers.Length.
        /// </summary>
        public static int GetMaxPartyTierLevel(EntityHandle sourceEntityHandle, UnitCombatDB.IReadonly unitCombatDbRo, GlobalGameData globalGameData, PartyMember[] partyMembers = null)
        {
            int maxTierLevel = 0;
            if (partyMembers != null)
            {
                foreach (var partyMember in partyMembers)
                {
                    EntityHandle playerHandle = unitCombatDbRo.GetEntityHandleByPlayerId(partyMember.playerId);
                    int teamTier = playerHandle == EntityHandle.InvalidEntity ? GetTierLevel(globalGameData, partyMember.rankedModeDifficultyLevel) : GetTierLevel(playerHandle, partyMembers.Length, globalGameData, unitCombatDbRo);
                    maxTierLevel = Math.Max(maxTierLevel, teamTier);
                }
            }
            else
            {
                // Without a member list, the party comes from the source unit. Only player units
                // with a non-empty party id count. This is a nested scan: party size times unit
                // count.
                IReadOnlyList<string> partyPlayerIds = unitCombatDbRo.GetPartyMembers(sourceEntityHandle);

                foreach (var playerId in partyPlayerIds)
                {
                    foreach (EntityHandle entityHandle in unitCombatDbRo.GetUnits())
                    {
                        if (UnitCombatDBHelper.GetUnitIsPlayer(unitCombatDbRo, entityHandle, out string otherPlayerId) &&
                            otherPlayerId.Equals(playerId, StringComparison.OrdinalIgnoreCase) &&
                            !string.IsNullOrEmpty(unitCombatDbRo.GetPartyId(entityHandle)))
                        {
                            int teamTier = GetTierLevel(entityHandle, partyPlayerIds.Count, globalGameData, unitCombatDbRo);
                            maxTierLevel = Math.Max(maxTierLevel, teamTier);
                        }
                    }
                }
            }

            return maxTierLevel;
        }
    }
}
