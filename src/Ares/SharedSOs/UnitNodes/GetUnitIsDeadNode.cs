/*
 * Boolean graph node that reports whether a unit should be treated as dead. Any unit with a valid
 * handle that is either absent from the unit combat database or flagged dead there counts as dead.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Get is unit dead Node", tint = "#A000A0", about = "Gets whether the target unit is dead or not in the UnitCombatDB.")]
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitIsDeadNode : ActionNodeBase, IActionNodeBool
    {
        public override string GetDescription()
        {
            return "Checks if a target unit is dead (or not present in the unit combat Db)";
        }

        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)]
        private PortEntityHandle unitEntityHandle = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortBool value = new();

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            // The result starts at true and is cleared only by the cases below. An unknown but
            // valid handle is therefore reported as dead.
            var value = true;
            var unitCombatDB = methodParams.worldStateRo.GetUnitCombatDBRo();

            var targetHandle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // False is returned for a wrong port, an invalid handle, or a unit that is present and
            // not dead. For example, a valid handle missing from the database skips every clause
            // and stays true.
            if (portName != "value"
                || targetHandle.IsInvalid
                || (unitCombatDB.GetHasEntity(targetHandle)
                    && unitCombatDB.GetIsDead(targetHandle) == false))
            {
                value = false;
            }
            
            return value;
		}
    }
}
