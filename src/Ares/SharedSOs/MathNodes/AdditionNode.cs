/*
 * Integer graph node whose output port returns the sum of its two integer inputs, in1 and in2.
 * Each input is read by name through the base class's GetPortInteger.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.MathNodes
{
    [Node.CreateNodeMenu("MathNodes", "Addition Node", tint = NodeMenuColors.Math, about = "Returns the sum of inputs 1 and 2.")]
    public sealed class AdditionNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription() { return "Sums integers."; }
        
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortInteger in1 = new();
        
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)] private PortInteger in2 = new();

        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)] private PortInteger output = new();
        
        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            var value = 0;
            
            // Any port name other than output gets 0. The strings passed to GetPortInteger must
            // match the field names in1 and in2. For example, in1 = 7 and in2 = -3 give 4.
            if (portName == "output")
            {
                value += GetPortInteger("in1", methodParams);
                value += GetPortInteger("in2", methodParams);
            }

            return value;
        }
    }
}
