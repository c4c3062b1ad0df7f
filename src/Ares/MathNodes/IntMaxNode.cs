/*
 * Returns the larger of two integer ports on its "output" port. Each operand comes from a linked
 * node or from the backing value shown when unconnected.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class IntMaxNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in1 = new PortInteger();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in2 = new PortInteger();

        [SerializeField, Output( ShowBackingValue.Never )]
        private PortInteger output = new PortInteger();

        public override String GetDescription()
        {
            return "Returns Math.Max(in1, in2)";
        }

        /// <summary>
        /// Both inputs are read only when "output" is requested. For example, in1 = -4 and in2 = 2
        /// give 2, and equal inputs give that same value.
        /// </summary>
        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName == "output" )
            {
                int i1 = GetPortInteger( "in1", methodParams );
                int i2 = GetPortInteger( "in2", methodParams );
                return Math.Max( i1, i2 );
            }
            // Any other port name yields 0, which can look like a real maximum to callers.
            return 0;
        }
    }
}
