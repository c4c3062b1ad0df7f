/*
 * Returns a unit's functional stat for the stat chosen on an input port. A valid unit handle reads
 * the stat from the unit combat database. An invalid one returns 0 after an assertion keyed on
 * whether the node is being evaluated in preview.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitStatNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortStatData statData = new PortStatData();

        [SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
        PortInteger value = new PortInteger();
        
        public override string GetDescription()
        {
            return "Get the requested stat for the unit.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != nameof(value))
            {
                return - 1;
            }

            string statDataPortInput = GetPortStatData(nameof(statData), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);

            var abilityDBRo = methodParams.worldStateRo.GetAbilityDBRo();
            var combatZoneDBRo = methodParams.worldStateRo.GetCombatZoneDBRo();
            var unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();

            // Only a valid handle reaches the stat lookup; every other path ends in the 0 below.
            if (unitEntityHandle.IsValid)
            {
                CombatZoneDBHelper.IsInActiveCombat(unitEntityHandle, unitCombatDBRo, combatZoneDBRo);
                return methodParams.worldStateRo.GetUnitCombatDBRo().GetFunctionalStat(unitEntityHandle, statDataPortInput);
            }
            else
            {
                // The condition is methodParams.isPreview, so an invalid handle is reported only
                // outside preview evaluation. Either way the method falls through to 0.
                Log.Assert(
                    LogGroups.Gameplay, 
                    methodParams.isPreview, 
                    $"{nameof(GetUnitStatNode)} expected valid unit handle for port {nameof(unitEntityHandle)} in non-preview mode");
            }

            return 0;
        }
    }
}
