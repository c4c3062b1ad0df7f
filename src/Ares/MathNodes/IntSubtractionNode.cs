/*
 * Integer subtraction node whose "output" port yields in1 minus in2. Each operand comes from a
 * linked node or from the backing value shown when unconnected.
 */
using System;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.MathNodes
{
    public sealed class IntSubtractionNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in1 = new PortInteger();

        [SerializeField, Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        private PortInteger in2 = new PortInteger();

        [SerializeField, Output( ShowBackingValue.Never )]
        private PortInteger output = new PortInteger();

        public override String GetDescription()
        {
            return "returns in1 - in2";
        }

        /// <summary>
        /// Operand order matters. For example, in1 = 3 and in2 = 10 give -7, while swapping the
        /// links gives 7.
        /// </summary>
        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName == "output" )
            {
                int i1 = GetPortInteger( "in1", methodParams );
                int i2 = GetPortInteger( "in2", methodParams );
                return i1 - i2;
            }
            // Any port name other than "output" yields 0 without reading the inputs.
            return 0;
        }
    }
}
