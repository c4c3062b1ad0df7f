// Stand-ins for the simulation engine's helpers (not rebuilt here), reading the stand-in databases.
using FixedPointy;

namespace LansaLix.Ares
{
    public static partial class UnitCombatDBHelper
    {
        public static int GetUnitMaxHealth(EntityHandle unit, UnitCombatDB.IReadonly unitCombatDB)
        {
            return unitCombatDB.GetFunctionalStat(unit, StatDataGuids.MaxHealth);
        }
    }

    public static partial class DamageHelper
    {
        /// <summary>The hit points that are the given percent of max health, rounded down.</summary>
        public static int GetHpFromPercent(Fix percent, int maxHealth)
        {
            return (int)(percent * (Fix)maxHealth / (Fix)100);
        }
    }
}
