// Stand-in for the simulation's InventoryDB (continued): the cosmetic a unit plays is the simulation's, and none is kept here.
namespace LansaLix.Ares
{
    public sealed partial class InventoryDB
    {
        public string GetCosmeticDataIdPlaying(EntityHandle unit) => string.Empty;

        public partial interface IReadonly
        {
            string GetCosmeticDataIdPlaying(EntityHandle unit);
        }
    }
}
