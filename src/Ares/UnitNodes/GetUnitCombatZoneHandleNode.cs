/*
 * Looks up the combat zone entity handle of the unit wired to port unitEntityHandle and returns it
 * on port "value". Other port names or an invalid unit handle give EntityHandle.InvalidEntity.
 */
using UnityEngine;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0")]
    public sealed class GetUnitCombatZoneHandleNode : ActionNodeBase, IActionNodeEntityHandle
    {
        public override string GetDescription()
        {
            return $"Gets the current combat zone handle for the target unit";
        }
        
        public EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams)
        {
            EntityHandle result = EntityHandle.InvalidEntity;
            
            var unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            EntityHandle handle = GetPortEntityHandle("unitEntityHandle", methodParams);

            // The unit handle is read before the port check, but the combat database is queried
            // only for port "value" with a valid handle. What comes back for a valid unit that is
            // absent from the database depends on GetCombatZoneEntityHandle.
            if (portName == "value" && handle.IsValid)
            {
                result = unitCombatDBRo.GetCombatZoneEntityHandle(handle);
            }
            
            return result;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortEntityHandle value = new();
    }
}
