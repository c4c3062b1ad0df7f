/*
 * Divides the integer on port "input" by 100 using Fix arithmetic and returns the result cast back
 * to int for port "output". Other port names give 0.
 */
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class DivideBy100Node : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return $"Divides the input by 100. Floors the value.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return 0;
            }

            // Convert the ints to fixed points
            Fix numerator = new Fix(GetPortInteger("input", methodParams));
            Fix dividend = new Fix(100);

            // For example, 250 becomes Fix 2.5 and the cast to int yields 2. The divisor is a
            // constant, so this node needs no zero check.
            return (int)(numerator / dividend);
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortInteger input = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortInteger output = new();
    }
}
