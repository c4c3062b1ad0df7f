/*
 * Graph node whose output port returns the sum of two Fix fixed-point inputs, read by name through
 * GetPortFix. It mirrors the integer addition node, but the result keeps its fractional part.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes
{
    [Node.CreateNodeMenu("MathNodes", "Fix Addition Node", tint = "#77ab4a", about = "Adds two fix values")]
    public sealed class FixAdditionNode : ActionNodeBase, IActionNodeFix
    {
        public override string GetDescription()
        {
            return "returns in1 + in2";
        }
        
        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            // The sum starts at Fix zero, so any port other than output returns zero. The port
            // names read must match the fields in1 and in2. For example, 1.5 plus 2.25 gives 3.75.
            Fix value = 0;
            if (portName == "output")
            {
                value += GetPortFix("in1", methodParams);
                value += GetPortFix("in2", methodParams);
            }

            return value;
        }

        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortFix in1 = new();
		
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortFix in2 = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortFix output = new();
    }
}
