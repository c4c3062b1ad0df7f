// Stand-in for the simulation engine's TotemDB (not rebuilt here): the action-graph nodes only hand it on.
namespace LansaLix.Ares
{
    public sealed partial class TotemDB : TotemDB.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
