// Stand-in for the simulation engine's player-record helper (not rebuilt here): player records are
// kept by the backend, which is not here, so an update is not recorded.
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// What the engine passes on about player records while damage is dealt.
    /// </summary>
    public sealed partial class PlayerRecordUpdateParams
    {
    }

    public static partial class PlayerRecordHelper
    {
        public static void UpdatePlayerRecord(EntityHandle unit, string playerRecordVariableGuid, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, bool logWorldState = false)
        {
        }
    }
}
