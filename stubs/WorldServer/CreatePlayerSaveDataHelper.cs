// Stand-in for src/Ares/CreatePlayerSaveDataHelper.cs until the world-server issue brings it into the build (it needs the simulation's save components, not here): the world-state stand-in holds none of the components it hashes, so saving a character sheet sends nothing and reports success.
using System.Threading.Tasks;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static class CreatePlayerSaveDataHelper
    {
        public static Task<bool> SaveCharacterSheet(PlayerSaveEntry playerSaveEntry, BackendPlayerService backendPlayerService, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            return Task.FromResult(true);
        }
    }
}
