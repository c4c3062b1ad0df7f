// Stand-in for the simulation's UnitCombatDB (continued): whether a unit is suspended, as the project's code sets it.
namespace LansaLix.Ares
{
    public sealed partial class UnitCombatDB
    {
        public bool GetIsUnitSuspended(EntityHandle unit) => Get<bool>(unit, "isSuspended");

        public partial interface IReadonly
        {
            bool GetIsUnitSuspended(EntityHandle unit);
        }
    }
}
