/*
 * Turns a percentage from an input port into that share of a unit's maximum health. The percentage
 * is clamped first. The full-share case returns maximum health directly, and any other value is
 * computed as a floored fixed-point ratio.
 */
using System;
using FixedPointy;
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitPercentageOfMaxHealthNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortInteger percentage = new PortInteger();
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Takes a percentage (Integer between 0-100) and returns that percentage of the entity Max Health. The result is floored. For example, if percentage is 20 and Max Health is 200, value will be 40.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != nameof(value))
            {
                return -1;
            }

            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(this.unitEntityHandle), methodParams);
            int percent = GetPortInteger(nameof(percentage), methodParams);

            int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(unitEntityHandle, methodParams.worldStateRo.GetUnitCombatDBRo());
            // Out-of-range inputs are pinned: -10 becomes 0 and gives a result of 0, while 150
            // becomes 100 and gives the full maximum health.
            percent = Math.Clamp(percent, 0, 100);
            // After the clamp this holds only for exactly 100, which returns maximum health
            // unchanged without going through fixed point.
            if (percent >= 100)
            {
                return maxHealth;
            }

            // The product percent * maxHealth is formed as an int before dividing by 100: 33
            // percent of 50 is 1650 / 100 = 16.5, floored to 16.
            Fix pct = FixMath.Floor(Fix.Ratio(percent * maxHealth, 100));
            return (int)pct;
        }
    }
}
