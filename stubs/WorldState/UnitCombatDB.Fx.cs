// Stand-in for the simulation's UnitCombatDB (continued): the reads the effects and targeting guides make.
namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB
    {
        public partial interface IReadonly
        {
            FixedPointy.Fix GetTargetingRadius(EntityHandle unit);
        }
    }
}
