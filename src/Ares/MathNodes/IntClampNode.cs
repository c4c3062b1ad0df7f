/*
 * Clamps an integer input into a range given by two more integer ports, exposing the result on the
 * "output" port. All three values are read through GetPortInteger only when that port is asked
 * for.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class IntClampNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger input = new PortInteger();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger min = new PortInteger();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger max = new PortInteger();

        [SerializeField, Output( ShowBackingValue.Never )]
        private PortInteger output = new PortInteger();

        public override String GetDescription()
        {
            return "Returns Math.Clamp(input, min, max)";
        }

        /// <summary>
        /// For example, input = 15, min = 0, max = 10 gives 10, and input = -3 gives 0. Math.Clamp
        /// throws ArgumentException when min is greater than max, so graphs must keep min no larger
        /// than max.
        /// </summary>
        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName == "output" )
            {
                int input = GetPortInteger( "input", methodParams );
                int min = GetPortInteger( "min", methodParams );
                int max = GetPortInteger( "max", methodParams );
                return Math.Clamp( input, min, max );
            }
            // Any port name other than "output" yields 0 without reading the inputs.
            return 0;
        }
    }
}
