/*
 * Sums the integers wired to ports in1 and in2 when the graph asks for port "output", and returns
 * 0 for any other port name.
 */
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class AdditionNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return $"Sums integers.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Both inputs are read only for "output". For example, in1 = 3 and in2 = 4 give 7,
            // while a request for any other port name returns 0 without reading either input.
            int returnVal = 0;
            if (portName == "output")
            {
                returnVal += GetPortInteger("in1", methodParams);
                returnVal += GetPortInteger("in2", methodParams);
            }
            return returnVal;
        }

        /// <summary>
        /// Under xNode, each Override input keeps one connection, and the Multiple output can feed
        /// several nodes.
        /// </summary>
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortInteger in1 = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortInteger in2 = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortInteger output = new();
    }
}
