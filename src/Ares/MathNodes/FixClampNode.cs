/*
 * Clamps the Fix on port "input" between the Fix values on ports min and max using FixMath.Clamp,
 * and returns the result for port "output". Any other port name gives Fix.Zero without reading the
 * inputs.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixClampNode : ActionNodeBase, IActionNodeFix
    {
        public override string GetDescription()
        {
            return $"Returns FixMath.Clamp(input, min, max)";
        }

        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName == "output")
            {
                // For example, input 7.5 with min 0 and max 5 returns 5, and input -1 returns 0.
                // What happens when min exceeds max depends on FixMath.Clamp.
                return FixMath.Clamp(GetPortFix("input", methodParams), GetPortFix("min", methodParams), GetPortFix("max", methodParams));
            }
            
            return Fix.Zero;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix input = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix min = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix max = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortFix output = new();
    }
}
