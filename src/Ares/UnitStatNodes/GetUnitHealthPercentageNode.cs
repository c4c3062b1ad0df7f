/*
 * Converts a unit's current health into a whole-number percentage of its maximum health for action
 * graphs. Current health is read as a functional stat from the unit combat database, and maximum
 * health comes through UnitCombatDBHelper. The ratio is then scaled by 100 in fixed point and cast
 * to an integer.
 */
using FixedPointy;
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitHealthPercentageNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Returns a percentage (Integer between 0-100) of the entity Current Health / Max Health. If Max Health is 0, value will be 0.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != nameof(value))
            {
                return -1;
            }

            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(this.unitEntityHandle), methodParams);

            UnitCombatDB.IReadonly unitCombatDbRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            int currHealth = unitCombatDbRo.GetFunctionalStat(unitEntityHandle, "nJj1wHLS");
            int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(unitEntityHandle, unitCombatDbRo);
            // Guards the division below, so a zero maximum gives 0 instead of dividing by zero.
            if (maxHealth == 0)
            {
                return 0;
            }

            // Multiplying by 100 before dividing keeps whole-percent precision from integer
            // inputs: a current value of 37 and a max of 50 give 3700 / 50 = 74.
            Fix pct = Fix.Ratio(currHealth * 100, maxHealth);
            return (int)pct;
        }
    }
}
