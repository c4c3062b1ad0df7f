/*
 * Returns the larger of the Fix values on ports in1 and in2, using FixMath.Max, for port "output".
 * Any other port name returns Fix.Zero and reads neither input.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixMaxNode : ActionNodeBase, IActionNodeFix
    {
        public override string GetDescription()
        {
            return $"Returns FixMath.Max(in1, in2)";
        }

        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName == "output")
            {
                // For example, in1 = -3.5 and in2 = 1 give 1, and equal inputs give that same
                // value.
                return FixMath.Max(GetPortFix("in1", methodParams), GetPortFix("in2", methodParams));
            }
            
            return Fix.Zero;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix in1 = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix in2 = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortFix output = new();
    }
}
