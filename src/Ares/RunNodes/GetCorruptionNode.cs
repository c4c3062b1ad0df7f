/*
 * A graph node with one integer output that reads the run's corruption value from the read-only
 * combat database. Any port name other than its own output returns -1.
 */
using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.RunNodes
{
    [Node.NodeTint("#A0A000"), Node.NodeWidth(250)]
    public sealed class GetCorruptionNode : ActionNodeBase, IActionNodeInteger
    {
        [Output(ShowBackingValue.Never, ConnectionType.Multiple, TypeConstraint.Strict), SerializeField]
        private PortInteger currentCorruption = new();

        public override string GetDescription()
        {
            return "Get the current corruption for this run.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // The port name is compared with the field name through nameof, so renaming the field
            // keeps this check in step with the serialized output port.
            if (portName != nameof(currentCorruption)) return -1;
            return methodParams.worldStateRo.GetUnitCombatDBRo().GetCorruption();
        }
    }
}
