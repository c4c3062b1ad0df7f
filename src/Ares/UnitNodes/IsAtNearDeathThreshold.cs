/*
 * Reports on port "value" whether a living unit in the unit combat database has the stat read into
 * currentHp at or below the stat read into nearDeathThreshold. A threshold of zero always yields
 * false.
 */
using UnityEngine;

namespace LansaLix.Ares.UnitNodes
{
    [XNode.Node.NodeTint("#A000A0")] 
    public sealed class IsAtNearDeathThreshold : ActionNodeBase, IActionNodeBool
    {
        public override string GetDescription()
        {
            return $"Checks if a target unit is near death (unit has NearDeathHpThreshold stat and hp is below or equal";
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            UnitCombatDB.IReadonly unitCombatDatabase = methodParams.worldStateRo.GetUnitCombatDBRo();
            EntityHandle unitHandle = GetPortEntityHandle("unitEntityHandle", methodParams);
            // Another port name, a unit absent from the combat database, or a dead unit all give
            // false before any stat is read.
            if ((portName != "value" || !unitCombatDatabase.GetHasEntity(unitHandle) || unitCombatDatabase.GetIsDead(unitHandle)))
            {
                return false;
            }

            int nearDeathThreshold = unitCombatDatabase.GetFunctionalStat(unitHandle, "frNtAO1z");
            if (nearDeathThreshold == 0)
            {
                // has no near death mechanic
                return false;
            }

            int currentHp = unitCombatDatabase.GetFunctionalStat(unitHandle, "nJj1wHLS");
            // The comparison is inclusive: a threshold of 20 with currentHp 20 gives true, and 21
            // gives false.
            return currentHp <= nearDeathThreshold;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortBool value = new();
    }
}
