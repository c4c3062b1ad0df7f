// Stand-in for the simulation's player-record queries (not rebuilt here): player records are kept by the backend, which is not here, so no record meets a condition.
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class PlayerRecordQuerySystem
    {
        public static bool MakeConditionQuery(EntityHandle playerHandle, PlayerRecordCondition condition, WorldEngine.IReadonly worldEngineRo, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            return false;
        }
    }
}
