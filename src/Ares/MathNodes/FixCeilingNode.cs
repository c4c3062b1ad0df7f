/*
 * Reads a Fix from port "input", rounds it up with FixMath.Ceiling and returns it as an int for
 * port "output". Other port names give 0.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixCeilingNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return $"Gets the next highest integer from a fixed point number.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return 0;
            }

            Fix result = FixMath.Ceiling(GetPortFix("input", methodParams));
            // Ceiling is applied before the cast, so 2.1 becomes 3 and -2.1 becomes -2.
            return (int)result;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix input = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortInteger output = new();
    }
}
