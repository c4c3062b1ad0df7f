/*
 * Integer graph node whose output port returns its single input divided by 100. The division is
 * done in the Fix fixed-point type and the result is cast back to int.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes
{
    [Node.CreateNodeMenu("MathNodes", "DivideBy100 Node", tint = NodeMenuColors.Math, about = "Divide the input by 100 and floor the result.")]
    public sealed class DivideBy100Node : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription() { return "Divides the input by 100. Floors the value.";}
		
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortInteger input = new();
		
        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)] private PortInteger output = new();

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Requests for any port other than output return 0 without reading the input.
            if (portName != "output") { return 0; }

            // An input of 250 becomes 2.5 as a Fix. The int cast then yields 2. Inputs from -99 to
            // 99 that are non-negative give 0.
            var num = new Fix(GetPortInteger("input", methodParams));
            var den = new Fix(100);

            return (int)(num/den);
        }
    }
}
