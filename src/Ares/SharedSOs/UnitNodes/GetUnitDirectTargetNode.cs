/*
 * Graph node that exposes two outputs for a unit: its direct target as an entity handle, and
 * whether that target is locked as a boolean. Both outputs read the unit combat database for the
 * unit on the unitEntityHandle input. Each output's method answers only for its own port name.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Get Direct Target Node", tint = "#A000A0", about = "Gets the current direct target for the unit, if any. Also returns whether it is locked or not.")]
    [Node.NodeWidth(250)]
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitDirectTargetNode : ActionNodeBase, IActionNodeBool, IActionNodeEntityHandle
    {
        public override string GetDescription()
        {
            return "returns direct target entity handle, if any, and whether it is locked";
        }

        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)]
        private PortEntityHandle unitEntityHandle = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortEntityHandle directTarget = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortBool isLocked = new();

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            // The result stays false for any port other than isLocked, for an invalid handle, or
            // for a unit missing from the unit combat database.
            var value = false;
            var unitCombatDB = methodParams.worldStateRo.GetUnitCombatDBRo();

            var sourceHandle = GetPortEntityHandle("unitEntityHandle", methodParams);

            if (portName == "isLocked"
                && sourceHandle.IsValid
                && unitCombatDB.GetHasEntity(sourceHandle))
            {
                // The lock state is read only after the unit is confirmed present in the unit
                // combat database.
                value = unitCombatDB.GetDirectTargetIsLocked(sourceHandle);
            }

            return value;
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // The result stays InvalidEntity for any port other than directTarget and for an
            // invalid source handle.
            var returnValue = EntityHandle.InvalidEntity;
            var unitCombatDB = methodParams.worldStateRo.GetUnitCombatDBRo();

            var targetHandle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // Unlike the isLocked output, this path checks only handle validity, not presence in
            // the unit combat database, before asking for the direct target.
            if (portName == "directTarget" && targetHandle.IsValid)
            {
                returnValue = unitCombatDB.GetDirectTargetEntityHandle(targetHandle);
            }

            return returnValue;
        }
    }
}
