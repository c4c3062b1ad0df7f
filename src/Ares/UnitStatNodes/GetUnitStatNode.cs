/*
 * Reads one keyed stat of a unit as an integer for action graphs. The stat key and the unit come
 * from input ports. A valid unit handle returns the functional stat from the unit combat database.
 * An invalid handle raises a Gameplay assertion outside preview mode and returns 0.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitStatNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortStatData statData = new PortStatData();
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Get the requested stat for the unit.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != nameof(value))
            {
                return -1;
            }

            string statDataKey = GetPortStatData(nameof(statData), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(this.unitEntityHandle), methodParams);

            AbilityDB.IReadonly abilityDbRo = methodParams.worldStateRo.GetAbilityDBRo();
            var combatZoneDbRo = methodParams.worldStateRo.GetCombatZoneDBRo();
            var unitCombatDbRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            // Validity is checked first, so an invalid handle never reaches the stat lookup.
            if (unitEntityHandle.IsValid) //For "NewCombatGuaranteedGemstone" random bug sometimes unitEntityHandle is invalid.  Avoid asserting in that situation.
            {
                bool isInActiveCombatToDebug = CombatZoneDBHelper.IsInActiveCombat(unitEntityHandle, unitCombatDbRo, combatZoneDbRo);
                // The stat is looked up by the string key resolved from the stat-data port.
                return methodParams.worldStateRo.GetUnitCombatDBRo().GetFunctionalStat(unitEntityHandle, statDataKey);
            }
            else
            {
                // The asserted condition is isPreview, so an invalid handle passes quietly in
                // preview mode and is reported, naming the port, otherwise; either way the node
                // yields 0.
                Log.Assert(LogGroups.Gameplay, methodParams.isPreview, $"GetUnitStatNode expected valid unit handle for port {nameof(unitEntityHandle)} in non-preview mode", LogOptions.None);
                return 0; //Unable look it up, or do anything, unitEntityHandle was invalid.
            }
        }
    }
}
