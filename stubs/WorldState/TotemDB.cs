// Stand-in for the simulation's TotemDB (not rebuilt here): the project's code only hands it on to
// the simulation's helpers, so it holds nothing.
namespace LansaLix.Ares
{
    public sealed partial class TotemDB : TotemDB.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
