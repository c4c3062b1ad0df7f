/*
 * Divides in1 by in2 in Fix arithmetic and returns the result cast to int for port "output". Other
 * port names give 0, and a zero in2 gives -1 along with a gameplay warning.
 */
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix.Ares.MathNodes
{
    public sealed class DivisionNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return $"Divides the numerator (in1) by the denominator (in2). Floors the value.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return 0;
            }

            int denominator = GetPortInteger("in2", methodParams);
            // The denominator is read and tested before in1 is read, so a zero in2 never reaches
            // the Fix division. A returned -1 can come from this branch or from a real quotient
            // such as in1 = -5, in2 = 5.
            if (denominator == 0)
            {
                Log.Warning(LogGroups.Gameplay, "Cannot Divide by 0. Returned -1.");
                return -1;
            }

            // Convert the ints to fixed points
            Fix numerator = new Fix(GetPortInteger("in1", methodParams));
            Fix dividend = new Fix(denominator);

            // For example, in1 = 7 and in2 = 2 give Fix 3.5, and the cast yields 3.
            return (int)(numerator / dividend);
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortInteger in1 = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortInteger in2 = new();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortInteger output = new();
    }
}
