/*
 * Outputs the handle of the first active combat zone that the combat zone DB reports, and takes no
 * inputs. Any port name other than "combatZoneHandle" gives EntityHandle.InvalidEntity.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.CombatZoneNodes
{
    [NodeTint("#A000A0")]
    [NodeWidth(250)]
    public sealed class GetCurrentCombatZoneNode : ActionNodeBase, IActionNodeEntityHandle
    {
        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortEntityHandle combatZoneHandle = new PortEntityHandle();

        public override string GetDescription()
        {
            return $"Get the current active combat zone.  This assumes that our game never has more than one active combat at once.";
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName == "combatZoneHandle")
            {
                // The DB decides which zone counts as first when several are active, and the value
                // is read fresh on every call.
                return methodParams.worldStateRo.GetCombatZoneDBRo().GetFirstActiveCombatZone();
            }

            return EntityHandle.InvalidEntity;
        }
    }
}
