// Stand-in for the client's world-loading helper (game placement is not here): a run placement is asked for as a game placement in the run's first stage, with the party and the run's type, under the keys the world server's start reads.
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Ares.WorldGen;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    public static class LoadWorldSystemHelper
    {
        public static void RequestRunPlacement(PartyMember[] members, string partyId, bool isRankedRun, bool isDailyRun, Stage initialStage, WorldEngine.IReadonly worldEngineRo, WorldState.IReadonly worldStateRo, EventSystemState events, AssetLibrary assetLibrary)
        {
            events.AddEvent(EventRequestGamePlacement.Create(new GameParameters(new[]
            {
                new GameParameter(GameParameterKey.World, initialStage?.Guid ?? string.Empty),
                new GameParameter(GameParameterKey.WorldStageOverride, initialStage?.Guid ?? string.Empty),
                new GameParameter(GameParameterKey.PartyId, partyId),
                new GameParameter(GameParameterKey.IsRanked, isRankedRun.ToString()),
                new GameParameter(GameParameterKey.IsDailyChallenge, isDailyRun.ToString()),
            })));
        }
    }
}
