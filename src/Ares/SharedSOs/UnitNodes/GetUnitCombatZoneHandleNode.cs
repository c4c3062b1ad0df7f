/*
 * Entity-handle graph node that returns the combat zone handle recorded in the unit combat
 * database for the unit on its input port.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Get Unit Combat Zone Handle Node", tint = "#A000A0", about = "Gets the current combat zone handle for the target unit.")]
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitCombatZoneHandleNode : ActionNodeBase, IActionNodeEntityHandle
    {
        public override string GetDescription()
        {
            return "Gets the current combat zone handle for the target unit";
        }
        
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)]
        private PortEntityHandle unitEntityHandle = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortEntityHandle value = new();

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            // The default is InvalidEntity, which is what callers get for a wrong port name or an
            // invalid input handle.
            var returnValue = EntityHandle.InvalidEntity;
            var unitCombatDB = methodParams.worldStateRo.GetUnitCombatDBRo();

            var targetHandle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // Only the handle's validity is checked here. Whether the unit exists in the database
            // is left to GetCombatZoneEntityHandle.
            if (portName == "value" && targetHandle.IsValid)
            {
                returnValue = unitCombatDB.GetCombatZoneEntityHandle(targetHandle);
            }

            return returnValue;
        }
    }
}
