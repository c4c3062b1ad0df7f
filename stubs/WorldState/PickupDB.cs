// Stand-in for the simulation's PickupDB (not rebuilt here): the project's code only hands it on to
// the simulation's helpers, so it holds nothing.
namespace LansaLix.Ares
{
    public sealed partial class PickupDB : PickupDB.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
