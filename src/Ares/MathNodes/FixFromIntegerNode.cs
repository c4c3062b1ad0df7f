/*
 * Turns the integer on port "input" into a Fix value for port "output", so integer results can
 * feed the Fix-typed nodes. Other port names give Fix.Zero.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class FixFromIntegerNode : ActionNodeBase, IActionNodeFix
    {
        public override string GetDescription()
        {
            return $"Converts an integer into a fixed point value.";
        }

        public Fix GetFix(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return Fix.Zero;
            }

            int x = GetPortInteger("input", methodParams);

            // The explicit conversion carries the whole integer into Fix, so 5 becomes Fix 5.0.
            return (Fix)x;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortInteger input = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortFix output = new();
    }
}
