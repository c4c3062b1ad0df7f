// Stand-in for the simulation engine's AbilityDB (not rebuilt here): the action-graph nodes only hand it on.
namespace LansaLix.Ares
{
    public sealed partial class AbilityDB : AbilityDB.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
