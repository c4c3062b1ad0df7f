/*
 * Boolean graph node that compares two functional stats of a live unit from the unit combat
 * database, one acting as a threshold, and reports whether the other is at or below it.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Is unit currently dead Node", tint = "#A000A0", about = "Gets whether the target unit is dead or not in the UnitCombatDB.")]
    [Node.NodeTint("#A000A0")]
    public sealed class IsAtNearDeathThreshold : ActionNodeBase, IActionNodeBool
    {
        public override string GetDescription()
        {
            return "Checks if a target unit is near death (unit has NearDeathHpThreshold stat and hp is below or equal";
        }

        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)]
        private PortEntityHandle unitEntityHandle = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortBool value = new();

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            var unitCombatDB = methodParams.worldStateRo.GetUnitCombatDBRo();
            var targetHandle = GetPortEntityHandle("unitEntityHandle", methodParams);
            // A wrong port, a unit missing from the unit combat database, or a dead unit all
            // return false before any stat is read.
            if (portName != "value" || !unitCombatDB.GetHasEntity(targetHandle) || unitCombatDB.GetIsDead(targetHandle))
            {
                return false;
            }
            var threshold = unitCombatDB.GetFunctionalStat(targetHandle, "frNtAO1z");
            // A threshold of 0 is treated as the unit having no threshold, so the node answers
            // false.
            if (threshold == 0)
            {
                return false;
            }
            // The comparison is inclusive. With a threshold of 20, a stat of 20 returns true and a
            // stat of 21 returns false.
            return unitCombatDB.GetFunctionalStat(targetHandle, "nJj1wHLS") <= threshold;
        }
    }
}
