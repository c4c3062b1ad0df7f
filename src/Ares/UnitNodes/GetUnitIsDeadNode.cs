/*
 * Answers on port "value" whether the unit on port unitEntityHandle counts as dead. A unit missing
 * from the unit combat database is treated as dead.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0")]
    public sealed class GetUnitIsDeadNode : ActionNodeBase, IActionNodeBool
    {
        public override string GetDescription()
        {
            return $"Checks if a target unit is dead (or not present in the unit combat Db)";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            // The result starts true and is cleared only for another port name, an invalid handle,
            // or a unit that is present and not dead. A valid handle absent from the database
            // therefore stays true, while an invalid handle gives false.
            bool result = true;

            UnitCombatDB.IReadonly unitCombatDatabase = methodParams.worldStateRo.GetUnitCombatDBRo();
            
            EntityHandle unitHandle = GetPortEntityHandle("unitEntityHandle", methodParams);
            
            if (portName != "value" || unitHandle.IsInvalid || (unitCombatDatabase.GetHasEntity(unitHandle) && !unitCombatDatabase.GetIsDead(unitHandle)))
            {
                result = false;
            }

            return result;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortBool value = new();
    }
}
