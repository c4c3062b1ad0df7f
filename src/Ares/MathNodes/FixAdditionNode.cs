/*
 * Adds the Fix values on ports in1 and in2 for port "output" and returns Fix.Zero for any other
 * port. It is the fixed-point counterpart of the integer addition node.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixAdditionNode : ActionNodeBase, IActionNodeFix
    {
        public override string GetDescription()
        {
            return $"returns in1 + in2";
        }

        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            // Starting from Fix.Zero lets an unmatched port name fall through to zero. For
            // example, 1.5 + 2.25 gives 3.75.
            Fix returnVal = Fix.Zero;
            if (portName == "output")
            {
                returnVal += GetPortFix("in1", methodParams);
                returnVal += GetPortFix("in2", methodParams);
            }
            return returnVal;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix in1 = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix in2 = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortFix output = new();
    }
}
