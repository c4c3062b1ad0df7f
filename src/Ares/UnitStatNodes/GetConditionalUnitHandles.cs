/*
 * Graph node that outputs the handle of a unit in the first active combat zone, optionally
 * restricted to one unit type. GetEntityHandle reads the unit-type input port and walks the zone's
 * units in the order the combat database yields them. It returns the first unit that passes the
 * type test, or EntityHandle.InvalidEntity when none does.
 */
using XNode;
using System;
using System.Collections.Generic;

namespace LansaLix.Ares.UnitStatNodes
{
    [Node.NodeTint( "#A000A0" )]
    public sealed class GetConditionalUnitHandles : ActionNodeBase, IActionNodeEntityHandle
    {
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortUnitData unitData = new PortUnitData();
        
        [Output( ShowBackingValue.Never )]
        [UnityEngine.SerializeField] private PortEntityHandle value = new PortEntityHandle();

        public override string GetDescription()
        {
            return "Returns the first unit of requested type, if any in combat zone";
        }

        public EntityHandle GetEntityHandle( string portName, ActionNodeMethodParameters methodParams )
        {
            // Only the node's own output port is answered; any other port name yields the invalid
            // handle.
            if( portName != nameof(value) )
            {
                return EntityHandle.InvalidEntity;
            }
            
            UnitCombatDB.IReadonly unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            ScriptableObjectDB.IReadonly scriptableObjectDBRo = methodParams.worldStateRo.GetScriptableObjectDBRo();
            UnitData requestedUnitType = GetPortUnitData( nameof(unitData), methodParams );

            IEnumerable<EntityHandle> unitsInCombat = unitCombatDBRo.GetUnitsInCombatZone(
                methodParams.worldStateRo.GetCombatZoneDBRo().GetFirstActiveCombatZone() );

            foreach (EntityHandle combatUnit in unitsInCombat)
            {
                string guid;
                // A unit is taken when no unit type is requested, when its GUID cannot be looked
                // up, or when its GUID equals the requested type's GUID.
                if (!requestedUnitType ||
                    !scriptableObjectDBRo.TryGetGuid(combatUnit, out guid, true) ||
                    requestedUnitType.Guid == guid)
                {
                    return combatUnit;
                }
            }
            
            return EntityHandle.InvalidEntity;
        }
    }
}
