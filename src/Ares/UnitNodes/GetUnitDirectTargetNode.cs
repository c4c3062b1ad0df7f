/*
 * Exposes two outputs for the unit on port unitEntityHandle: its direct target handle on port
 * "directTarget", and whether that target is locked on port "isLocked". Both read the read-only
 * unit combat database. They fall back to EntityHandle.InvalidEntity or false when the port name
 * does not match or the unit handle is invalid.
 */
using UnityEngine;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0"), XNode.Node.NodeWidth(250)]
    public sealed class GetUnitDirectTargetNode : ActionNodeBase, IActionNodeBool, IActionNodeEntityHandle
    {
        public override string GetDescription()
        {
            return $"returns direct target entity handle, if any, and whether it is locked";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            bool result = false;
            UnitCombatDB.IReadonly unitCombatDatabase = methodParams.worldStateRo.GetUnitCombatDBRo();

            EntityHandle unitHandle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // The lock flag also requires the unit to be present in the combat database, a test
            // the handle output does not make. For example, a valid handle for a unit missing from
            // the database gives false here.
            if (portName == "isLocked" && unitHandle.IsValid && unitCombatDatabase.GetHasEntity(unitHandle))
            {
                result = unitCombatDatabase.GetDirectTargetIsLocked(unitHandle);
            }

            return result;
        }

        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            EntityHandle result = EntityHandle.InvalidEntity;
            var unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            EntityHandle handle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // This answers port "directTarget", matching the output field name, so the
            // handle is only produced when "directTarget" is requested.
            if (portName == "directTarget" && handle.IsValid)
            {
                // What is returned for a unit that has no direct target depends on
                // GetDirectTargetEntityHandle.
                result = unitCombatDBRo.GetDirectTargetEntityHandle(handle);
            }

            return result;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortEntityHandle directTarget = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortBool isLocked = new();
    }
}
