/*
 * Reads a Fix from port "input", rounds it with FixMath.Round and returns it as an int for port
 * "output". Other port names give 0.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixRoundNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return $"Rounds a fixed point number.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return 0;
            }

            Fix result = FixMath.Round(GetPortFix("input", methodParams));

            // Rounding happens before the cast, so 2.4 becomes 2 and 2.6 becomes 3. How exact
            // halves round depends on FixMath.Round.
            return (int)result;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortFix input = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortInteger output = new();
    }
}
