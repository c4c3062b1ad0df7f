using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    /// <summary>
    /// The run's daily challenge as the UI shows it: its stage mutators, in the order the world
    /// generation chose them; a guid with no stage mutator data is left out.
    /// </summary>
    public sealed class ActiveDailyChallengeWrapper
    {
        public List<StageMutatorData> StageMutators { get; } = new List<StageMutatorData>();

        public ActiveDailyChallengeWrapper(EntityHandle playerEntityHandle, ActiveDailyChallenge.IReadonly dailyChallengeRo, WorldState.IReadonly worldStateRo,
            PartySystem.State.IReadonly partyRo, AssetLibrary assetLibrary)
        {
            foreach (string guid in worldStateRo.GetWorldGenerationDBRo().GetDailyChallengeMutatorGuids())
            {
                if (assetLibrary.TryGetData(guid, out StageMutatorData stageMutatorData))
                {
                    StageMutators.Add(stageMutatorData);
                }
            }
        }
    }
}
